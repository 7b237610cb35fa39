// Stand-in for Unity Localization's LocalizedString, its local variables and LocalizeStringEvent
// (UnityEngine.Localization, .SmartFormat.PersistentVariables, .Components): an entry of a string table in
// the selected locale, with {0}, {0.Member} and {variable} placeholders filled in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine.Events;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.SmartFormat.PersistentVariables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization.SmartFormat.PersistentVariables
{
    /// <summary>
    /// A named value a localized string can show.
    /// </summary>
    public interface IVariable
    {
        /// <summary>
        /// The value put in the text.
        /// </summary>
        object GetSourceValue();
    }

    /// <summary>
    /// A variable holding an object, e.g. a <see cref="Locale"/>.
    /// </summary>
    [Serializable]
    public class ObjectVariable : IVariable
    {
        /// <summary>
        /// The held object.
        /// </summary>
        public object Value { get; set; }

        /// <inheritdoc/>
        public object GetSourceValue() => Value;
    }
}

namespace UnityEngine.Localization
{
    /// <summary>
    /// A reference to an entry of a string table, translated to the selected locale.
    /// </summary>
    [Serializable]
    public class LocalizedString
    {
        private static readonly Regex Placeholder = new Regex(@"\{([^{}:]+)(?::([^{}]*))?\}");

        [SerializeField]
        private string tableReference;

        [SerializeField]
        private string tableEntryReference;

        private Dictionary<string, IVariable> variables;

        internal event Action<string> StringChanged;

        private Dictionary<string, IVariable> Variables => variables ??= new Dictionary<string, IVariable>();

        /// <summary>
        /// The name of the string table.
        /// </summary>
        public string TableReference
        {
            get => tableReference;
            set => tableReference = value;
        }

        /// <summary>
        /// The key of the entry in the table.
        /// </summary>
        public string TableEntryReference
        {
            get => tableEntryReference;
            set => tableEntryReference = value;
        }

        /// <summary>
        /// Values for the {0}, {1}... placeholders.
        /// </summary>
        public IList<object> Arguments { get; set; }

        /// <summary>
        /// Gets the local variable of a name.
        /// </summary>
        public bool TryGetValue(string name, out IVariable value) => Variables.TryGetValue(name, out value);

        /// <summary>
        /// Adds a local variable.
        /// </summary>
        public void Add(string name, IVariable variable) => Variables.Add(name, variable);

        /// <summary>
        /// Removes every local variable.
        /// </summary>
        public void Clear() => Variables.Clear();

        /// <summary>
        /// Sends the current text to the listeners (such as a <see cref="Components.LocalizeStringEvent"/>).
        /// </summary>
        public void RefreshString() => StringChanged?.Invoke(GetLocalizedString());

        /// <summary>
        /// Loads the text; the operation is done at once.
        /// </summary>
        public AsyncOperationHandle<string> GetLocalizedStringAsync() => new AsyncOperationHandle<string>(GetLocalizedString());

        /// <summary>
        /// The entry's text in the selected locale with its placeholders filled, or the no-translation message.
        /// </summary>
        public string GetLocalizedString()
        {
            if (!LocalizationSettings.StringDatabase.TryGetEntry(tableReference, LocalizationSettings.SelectedLocale, tableEntryReference, out string text))
            {
                return $"{LocalizationSettings.StringDatabase.NoTranslationFoundMessage} for '{tableEntryReference}' in {tableReference}";
            }
            return Placeholder.Replace(text, FormatPlaceholder);
        }

        private string FormatPlaceholder(Match match)
        {
            string[] path = match.Groups[1].Value.Trim().Split('.');
            object value;
            if (int.TryParse(path[0], out int index))
            {
                if (Arguments == null || index < 0 || index >= Arguments.Count)
                {
                    return match.Value;
                }
                value = Arguments[index];
            }
            else if (TryGetValue(path[0], out IVariable variable))
            {
                value = variable?.GetSourceValue();
            }
            else
            {
                return match.Value;
            }

            for (int i = 1; i < path.Length && value != null; i++)
            {
                Type type = value.GetType();
                var property = type.GetProperty(path[i]);
                value = property != null ? property.GetValue(value) : type.GetField(path[i])?.GetValue(value);
            }
            return match.Groups[2].Success && value is IFormattable formattable
                ? formattable.ToString(match.Groups[2].Value, CultureInfo.CurrentCulture)
                : value?.ToString() ?? string.Empty;
        }
    }
}

namespace UnityEngine.Localization.Components
{
    /// <summary>
    /// Sends its string's text to <see cref="OnUpdateString"/> when enabled, refreshed or the locale changes.
    /// </summary>
    public class LocalizeStringEvent : MonoBehaviour
    {
        [SerializeField]
        private LocalizedString stringReference = new LocalizedString();

        [SerializeField]
        private UnityEvent<string> updateString = new UnityEvent<string>();

        /// <summary>
        /// The localized string shown.
        /// </summary>
        public LocalizedString StringReference
        {
            get => stringReference;
            set
            {
                OnDisable();
                stringReference = value;
                if (isActiveAndEnabled)
                {
                    OnEnable();
                }
            }
        }

        /// <summary>
        /// Receives the translated text.
        /// </summary>
        public UnityEvent<string> OnUpdateString => updateString;

        private void OnEnable()
        {
            stringReference.StringChanged += updateString.Invoke;
            LocalizationSettings.SelectedLocaleChanged += Refresh;
            stringReference.RefreshString();
        }

        private void OnDisable()
        {
            stringReference.StringChanged -= updateString.Invoke;
            LocalizationSettings.SelectedLocaleChanged -= Refresh;
        }

        private void Refresh(Locale locale) => stringReference.RefreshString();
    }
}
