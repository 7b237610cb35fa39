/*
 * Keeps one persistent object that waits for the localization settings to finish initializing. It
 * then selects the player's saved locale, or else the system locale, and passes that locale's
 * short name to the UAP accessibility manager. Init creates the object before the first scene
 * loads. OnEnable subscribes ReloadLanguage to locale changes so later selections also reach the
 * accessibility manager, and OnDisable removes it. Start runs after OnEnable, so the subscription
 * is in place before LoadLanguage changes the selected locale.
 */
using UnityEngine;
using System;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityPatterns.Singleton;
using UAP;
using AudioGame.Extensions.Localization;

/// <summary>
/// A final instance to start localization system and load selected language
/// </summary>
namespace AudioGame.Managers
{
    public class LocalizationManager : SingletonPersistent<LocalizationManager>
    {
        public const string TAG = "LocalizationManager";

        [SerializeField, Tooltip("Force to use pt-br as Portuguese language?")]

        protected bool forcePtBrLanguage = true;

        /// <summary>
        /// Get the user's locale choice
        /// </summary>
        public PlayerPrefLocaleSelector PlayerLocale
        {
            get
            {
                // Uses the selector from the startup list when present, otherwise a fresh one, so
                // the property never returns null.
                return LocalizationSettings.StartupLocaleSelectors.Find(selector => selector is PlayerPrefLocaleSelector)
                        as PlayerPrefLocaleSelector ?? new PlayerPrefLocaleSelector();
            }
        }

        /// <summary>
        /// Get locale selector for current system's configuration
        /// </summary>
        public SystemLocaleSelector SystemLocale
        {
            get
            {
                return LocalizationSettings.StartupLocaleSelectors.Find(selector => selector is SystemLocaleSelector)
                        as SystemLocaleSelector ?? new SystemLocaleSelector();
            }
        }

        /// <summary>
        /// Get the user's selected locale, falling back to the system's settings if not determined
        /// </summary>
        public Locale PlayerOrSystemLocale
        {
            get
            {
                Locale locale = PlayerLocale?.GetStartupLocale(LocalizationSettings.AvailableLocales);
                if (locale == null)
                {
                    // The system locale is consulted only when the player selector resolves no
                    // locale.
                    locale = SystemLocale.GetStartupLocale(LocalizationSettings.AvailableLocales);

                    if (forcePtBrLanguage && locale != null)
                    {
                        // The remap applies only to this system fallback. A system code such as
                        // "pt-PT" or plain "pt" is swapped for the available locale with id
                        // "pt-br", while a saved player choice is never altered.
                        if (locale.Identifier.Code.StartsWith("pt")) // is Portuguese any? 
                        {
                            if (!locale.Identifier.Code.EndsWith("br")) // but not brazilian? then force to be pt-br
                            {
                                LocaleIdentifier id = new LocaleIdentifier("pt-br");
                                locale = LocalizationSettings.AvailableLocales.GetLocale(id);
                            }
                        }
                    }
                }
                return locale;
            }
        }

        /// <summary>
        /// Runs before the first scene loads; if no instance is held yet, it builds a GameObject
        /// named after TAG and adds this component to it.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Init()
        {
            if (_instance == null)
            {
                _instance = new GameObject(TAG).AddComponent<LocalizationManager>();
            }
        }

        protected virtual void Start()
        {
            InitializeLocalization(() => LoadLanguage());
        }

        protected virtual void OnEnable()
        {
            SubscribeListeners();
        }

        protected virtual void OnDisable()
        {
            UnSubscribeListeners();
        }

        #region Language methods
        public virtual AsyncOperationHandle<LocalizationSettings> InitializeLocalization(Action onLoad)
        {
            AsyncOperationHandle<LocalizationSettings> localization = LocalizationSettings.InitializationOperation;
            // onLoad runs from the operation's Completed callback; the handle is returned so
            // callers can also wait on it.
            localization.Completed += asynOp =>
            {
                onLoad();
            };
            return localization;
        }

        protected virtual void SubscribeListeners()
        {
            LocalizationSettings.SelectedLocaleChanged += ReloadLanguage;
        }

        protected virtual void UnSubscribeListeners()
        {
            LocalizationSettings.SelectedLocaleChanged -= ReloadLanguage;
        }

        protected virtual void LoadLanguage()
        {
            Locale playerOrSystemLocale = PlayerOrSystemLocale;
            // A null result leaves the selected locale untouched and the accessibility language
            // unset.
            if (playerOrSystemLocale != null)
            {
                // Assigning a different locale raises SelectedLocaleChanged, which already reaches
                // ReloadLanguage. The explicit call below covers the case where the locale was
                // already selected and nothing is raised.
                if (LocalizationSettings.SelectedLocale != playerOrSystemLocale)
                {
                    LocalizationSettings.SelectedLocale = playerOrSystemLocale;
                }
                ReloadLanguage(playerOrSystemLocale);
            }
        }

        protected virtual void ReloadLanguage(Locale locale)
        {
            string languageName = locale.GetEntryName();
            // A locale name that reduces to empty leaves the accessibility language as it was.
            if (!string.IsNullOrEmpty(languageName))
            {
                UAP_AccessibilityManager.SetLanguage(languageName);
            }
        }
        #endregion // Language methods
    }
}
