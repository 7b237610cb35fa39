// Stand-in for Unity Localization's settings (UnityEngine.Localization.Settings): the available locales,
// the selected locale, the startup locale selectors and the string tables the host fills.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization.Settings
{
    /// <summary>
    /// The project's localization settings; all state is static.
    /// </summary>
    public class LocalizationSettings
    {
        private static readonly LocalizationSettings instance = new LocalizationSettings();
        private static Locale selectedLocale;

        private LocalizationSettings()
        {
        }

        /// <summary>
        /// Raised when <see cref="SelectedLocale"/> changes to another locale.
        /// </summary>
        public static event Action<Locale> SelectedLocaleChanged;

        /// <summary>
        /// The locales the game offers; the host adds them.
        /// </summary>
        public static LocalesProvider AvailableLocales { get; } = new LocalesProvider();

        /// <summary>
        /// Asked in order for the first locale when none is selected yet.
        /// </summary>
        public static List<IStartupLocaleSelector> StartupLocaleSelectors { get; } =
            new List<IStartupLocaleSelector> { new PlayerPrefLocaleSelector(), new SystemLocaleSelector() };

        /// <summary>
        /// Host-side: the project's own locale, selected when no startup selector finds one.
        /// </summary>
        public static Locale ProjectLocale { get; set; }

        /// <summary>
        /// The string tables.
        /// </summary>
        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();

        /// <summary>
        /// The settings' initialization, done at once.
        /// </summary>
        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation => new AsyncOperationHandle<LocalizationSettings>(instance);

        /// <summary>
        /// The current locale: at first the one the startup selectors pick, else the project's. Setting another
        /// locale saves its code to the player's preferences and raises <see cref="SelectedLocaleChanged"/>.
        /// </summary>
        public static Locale SelectedLocale
        {
            get
            {
                if (selectedLocale == null)
                {
                    foreach (IStartupLocaleSelector selector in StartupLocaleSelectors)
                    {
                        selectedLocale ??= selector.GetStartupLocale(AvailableLocales);
                    }
                    selectedLocale ??= ProjectLocale;
                }
                return selectedLocale;
            }
            set
            {
                if (value == selectedLocale)
                {
                    return;
                }
                selectedLocale = value;
                if (value != null)
                {
                    var playerSelector = StartupLocaleSelectors.Find(s => s is PlayerPrefLocaleSelector) as PlayerPrefLocaleSelector;
                    PlayerPrefs.SetString((playerSelector ?? new PlayerPrefLocaleSelector()).PlayerPreferenceKey, value.Identifier.Code);
                    SelectedLocaleChanged?.Invoke(value);
                }
            }
        }
    }

    /// <summary>
    /// The list of available locales.
    /// </summary>
    public class LocalesProvider
    {
        /// <summary>
        /// The locales.
        /// </summary>
        public List<Locale> Locales { get; } = new List<Locale>();

        /// <summary>
        /// The locale whose code matches (ignoring case), or null.
        /// </summary>
        public Locale GetLocale(LocaleIdentifier id) =>
            Locales.Find(locale => string.Equals(locale.Identifier.Code, id.Code, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// The string tables: table name, then locale code, then entry key, to text.
    /// </summary>
    public class LocalizedStringDatabase
    {
        private readonly Dictionary<(string, string, string), string> entries = new Dictionary<(string, string, string), string>();

        /// <summary>
        /// Start of the text given for an entry missing in the selected locale's table.
        /// </summary>
        public string NoTranslationFoundMessage { get; set; } = "No translation found";

        /// <summary>
        /// Host-side: sets the text of an entry in a table for a locale code (any case).
        /// </summary>
        public void SetEntry(string table, string localeCode, string key, string text) =>
            entries[(table, localeCode.ToLowerInvariant(), key)] = text;

        internal bool TryGetEntry(string table, Locale locale, string key, out string text)
        {
            text = null;
            return locale != null && entries.TryGetValue((table, locale.Identifier.Code.ToLowerInvariant(), key), out text);
        }
    }

    /// <summary>
    /// Picks a startup locale among the available ones.
    /// </summary>
    public interface IStartupLocaleSelector
    {
        /// <summary>
        /// The chosen locale, or null for none.
        /// </summary>
        Locale GetStartupLocale(LocalesProvider availableLocales);
    }

    /// <summary>
    /// Picks the locale saved in the player's preferences.
    /// </summary>
    public class PlayerPrefLocaleSelector : IStartupLocaleSelector
    {
        /// <summary>
        /// The preference key holding the selected locale's code.
        /// </summary>
        public string PlayerPreferenceKey { get; } = "selected-locale";

        /// <summary>
        /// The saved locale if it is available, else null.
        /// </summary>
        public Locale GetStartupLocale(LocalesProvider availableLocales) =>
            PlayerPrefs.HasKey(PlayerPreferenceKey)
                ? availableLocales.GetLocale(new LocaleIdentifier(PlayerPrefs.GetString(PlayerPreferenceKey)))
                : null;
    }

    /// <summary>
    /// Picks the locale of the system's UI culture, else of its language.
    /// </summary>
    public class SystemLocaleSelector : IStartupLocaleSelector
    {
        /// <summary>
        /// The system culture's locale, else its language's, else null.
        /// </summary>
        public Locale GetStartupLocale(LocalesProvider availableLocales)
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            return availableLocales.GetLocale(new LocaleIdentifier(culture.Name))
                ?? availableLocales.GetLocale(new LocaleIdentifier(culture.TwoLetterISOLanguageName));
        }
    }
}
