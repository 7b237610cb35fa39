/*
 * Helpers for Unity Localization strings and locales. They write a LocalizedString's text into a
 * UI Text component, either directly or once an async load succeeds. They log a string once its
 * load has finished, and format locale names without their parenthesized part. GetEntryName is the
 * shared piece: UpdateText's missing-translation branch, the list ToString overload and
 * LocalizationManager all use it to turn a Locale into a short display name. The log helpers hand
 * the async handle to private callbacks that re-register themselves until the handle is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace AudioGame.Extensions.Localization
{
    public static class LocalizedStringExtensions
    {
        /// <summary>
        /// The regex used to extract the language name from Locale variable
        /// </summary>
        public static Regex RegexLanguageName
        {
            get
            {
                // Strips everything from any whitespace before the first opening parenthesis to
                // the end, so "Portuguese (Brazil)" becomes "Portuguese"; a name with no
                // parenthesis is left unchanged.
                return new Regex(@"\s*\(.*", RegexOptions.Compiled);
            }
        }

        public static string UpdateText(this LocalizedString localizeString, Text textComponent)
        {
            // A null target returns an empty string before any lookup, so nothing is refreshed or
            // resolved.
            if (textComponent == null)
            {
                return string.Empty;
            }
            //# Get string as usual
            localizeString.RefreshString();
            string localizedString = localizeString.GetLocalizedString();
            if (!string.IsNullOrEmpty(localizedString))
            {
                // A missing entry is detected either by the string database's configured message
                // or by a leading "No translation" text; either case styles the component red and
                // bold.
                bool noTranslatedFound = localizedString.Contains(LocalizationSettings.StringDatabase.NoTranslationFoundMessage)
                    || localizedString.StartsWith("No translation");
                if (noTranslatedFound)
                {
                    textComponent.color = Color.red;
                    textComponent.fontStyle = FontStyle.Bold;
                    //# Make the message more readable in the UI
                    IVariable locale;
                    // The text is replaced only when the string carries a "locale" variable
                    // holding a Locale, e.g. with "PORTUGUESE". Otherwise the component keeps its
                    // previous text but still gets the styling. The raw message is returned in
                    // both cases.
                    if (localizeString.TryGetValue("locale", out locale))
                    {
                        if (locale is ObjectVariable lang && lang.Value is Locale langPack)
                        {
                            textComponent.text = langPack.GetEntryName().ToUpper();
                        }
                    }
                    return localizedString;
                }
            }
            // Reached for a found translation and also for a null or empty result, which is
            // written to the component unchanged.
            textComponent.text = localizedString;
            return localizedString;
        }

        public static AsyncOperationHandle<string> UpdateTextAsync(this LocalizedString localizeString,
                                                                   Text textComponent,
                                                                   bool forceRefresh = false,
                                                                   Action<string> onComplete = null)
        {
            var loadingOp = localizeString.GetLocalizedStringAsync();

            // The handler is attached before the optional refresh. On a failed load neither the
            // text nor onComplete is touched, and a null component still lets onComplete run.
            loadingOp.Completed += (value) =>
            {
                if (value.IsDone && value.Status == AsyncOperationStatus.Succeeded)
                {
                    if (textComponent != null)
                    {
                        textComponent.text = value.Result;
                    }
                    onComplete?.Invoke(value.Result);
                }
            };
            if (forceRefresh)
            {
                localizeString.RefreshString();
            }
            return loadingOp;
        }

        /// <summary>
        /// Get the locale name, without the parenthesized part
        /// </summary>
        /// <param name="locale"></param>
        public static string GetEntryName(this Locale locale)
        {
            return LocalizedStringExtensions.RegexLanguageName.Replace(locale.LocaleName, "");
        }

        public static void LogString(this LocalizedString localizedString)
        {
            localizedString.LogStringAsync();
        }

        public static void LogStringAsync(this LocalizedString localizedString)
        {
            LogStringAsyncCallback(localizedString.GetLocalizedStringAsync());
        }

        public static void LogWarningString(this LocalizedString localizedString)
        {
            localizedString.LogWarningStringAsync();
        }

        public static void LogWarningStringAsync(this LocalizedString localizedString)
        {
            LogWarningStringAsyncCallback(localizedString.GetLocalizedStringAsync());
        }

        /// <summary>
        /// Overloaded version of ToString for locale lists containing more extra details
        /// </summary>
        public static string ToString(this List<Locale> locales, bool returnNames=false)
        {
            if (returnNames)
            {
                StringBuilder sb = new StringBuilder();
                // With names on, locales "Portuguese (Brazil)" and "English" give "[PORTUGUESE,
                // ENGLISH]", and an empty list gives "[]".
                var localeNames = locales.Select(locale => locale.GetEntryName().ToUpper());
                sb.AppendJoin(", ", localeNames);
                return string.Format("[{0}]", sb);
            }
            // This binds to List's own parameterless ToString, not to this overload, so there is
            // no recursion; for the same reason callers reach this overload only by passing the
            // bool argument.
            return locales.ToString();
        }
        #region Private Methods
        private static void LogStringAsyncCallback(AsyncOperationHandle<string> asyncOperation)
        {
            // The first call arrives with a pending handle and subscribes this same method; the
            // Completed invocation then finds the handle done and logs its result.
            if (!asyncOperation.IsDone)
            {
                asyncOperation.Completed += LogStringAsyncCallback;
                return;
            }
            Debug.Log(asyncOperation.Result);
        }

        private static void LogWarningStringAsyncCallback(AsyncOperationHandle<string> value)
        {
            // Same self re-registration as LogStringAsyncCallback, logging at warning level
            // instead.
            if (!value.IsDone)
            {
                value.Completed += LogWarningStringAsyncCallback;
                return;
            }
            Debug.LogWarning(value.Result);
        }
        #endregion // Private Methods
    }
}
