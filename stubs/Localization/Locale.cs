// Stand-in for Unity Localization's Locale and LocaleIdentifier (UnityEngine.Localization):
// a language identified by its culture code, named from the .NET culture data.
using System.Globalization;

namespace UnityEngine.Localization
{
    /// <summary>
    /// Identifies a locale by its culture code, e.g. "en" or "pt-BR".
    /// </summary>
    public struct LocaleIdentifier
    {
        /// <summary>
        /// Creates an identifier for a culture code.
        /// </summary>
        public LocaleIdentifier(string code)
        {
            Code = code;
        }

        /// <summary>
        /// The culture code.
        /// </summary>
        public string Code { get; }
    }

    /// <summary>
    /// A language the game is available in.
    /// </summary>
    public class Locale
    {
        /// <summary>
        /// Host-side: creates the locale of a culture code; its name is the culture's English name.
        /// </summary>
        public Locale(string code)
        {
            Identifier = new LocaleIdentifier(code);
            try
            {
                LocaleName = CultureInfo.GetCultureInfo(code).EnglishName;
            }
            catch (CultureNotFoundException)
            {
                LocaleName = code;
            }
        }

        /// <summary>
        /// The culture code of this locale.
        /// </summary>
        public LocaleIdentifier Identifier { get; }

        /// <summary>
        /// The display name, e.g. "Portuguese (Brazil)" or "English".
        /// </summary>
        public string LocaleName { get; }

        /// <summary>
        /// The display name.
        /// </summary>
        public override string ToString() => LocaleName;
    }
}
