using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;

using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Components;
using UnityEngine.Localization.SmartFormat.PersistentVariables;

using UnityEngine.ResourceManagement.AsyncOperations;

using AudioGame.Extensions.Localization;
using AudioGame.Managers;

namespace AudioGame.UI.Menus
{
	/// <summary>
	/// Runs in the editor too, so Awake, OnEnable and OnDestroy also fire outside play mode.
	/// </summary>
	[ExecuteInEditMode]
	public class LanguagesMenu : BaseMenu
	{
		/// <summary>
		/// Key used for the locale chosen in the editor; not read by any shown method.
		/// </summary>
		public const string CONFIG_EDITOR_LOCALE_KEY = "com.unity.localization-edit-locale";

		[Header("Settings")]
		[SerializeField]
		[Tooltip("Table reference with strings to translate for languages selector controls")]
		protected LocalizedString stringReference = new LocalizedString();

		[SerializeField]
		[Tooltip("Clear player prefs locale? This is great for development testing or to allow the player to choose use the System locale")]
		protected bool clearPlayerLocale;

		[Header("Prefabs")]
		[SerializeField, HideInInspector]
		[Tooltip("Button prefab to add selectable languages buttons")]
		protected Button prefabButton;

		[SerializeField, HideInInspector]
		[Tooltip("The prefix to remove from \"prefabCloseButton\" prefab name")]
		protected string buttonPrefixName = "ItemButton";

		[SerializeField, HideInInspector]
		[Tooltip("Button close button to add in the end of this panel")]
		protected Button prefabCloseButton;

		protected Button[] languageSelectors;

		public LocalizedString StringReference => stringReference;

		public Button[] LanguageSelectors => this.languageSelectors;

		/// <summary>
		/// Collects buttons including inactive ones, so hidden language options are also refreshed
		/// later.
		/// </summary>
		protected void Awake() => this.Init();
		protected virtual void OnEnable() => this.SubscribeListeners();
		/// <summary>
		/// Selector labels are refreshed only after localization has initialized, via the
		/// UpdateSelectorsTexts overload.
		/// </summary>
		protected virtual void Start() => LocalizationManager.Instance.InitializeLocalization(this.UpdateSelectorsTexts);
		protected virtual void OnDestroy() => this.UnSubscribeListeners();

		#region Initialization Methods

		public virtual void Init()
		{
			this.languageSelectors = GetComponentsInChildren<Button>(true);
		}
		#endregion

		/**
		 * Callback methods
		 */
		#region Callback/Event Methods

		/// <summary>
		/// Apply new translations to buttons on each LocalizeStringEvent change.
		/// </summary>
		/// <param name="localizeStringEvent">LocalizeStringEvent component</param>
		public virtual void UpdateString(LocalizeStringEvent localizeStringEvent)
		{
			if(localizeStringEvent == null) 
			{
				return;
			}

			// The first Text under the event object receives the updated translation; without one,
			// UpdateTextAsync gets null.
			var label = localizeStringEvent.GetComponentInChildren<Text>();
			localizeStringEvent.StringReference.UpdateTextAsync(label);
		}

		/// <summary>
		/// Set the current selected language.
		/// Is assigned as an On click event for each language buttons option.
		/// </summary>
		/// <param name="btnSender">The button component where was clicked</param>
		public virtual void SelectLocale(Button btnSender)
		{
			var localizeStringEvent = btnSender.GetComponentInChildren<LocalizeStringEvent>();
			var label = btnSender.GetComponentInChildren<Text>();
			if(localizeStringEvent != null)
			{
				// A button switches language only when its string reference carries a "locale"
				// variable that holds a Locale object; other buttons just refresh their text.
				if(localizeStringEvent.StringReference.TryGetValue("locale", out IVariable selectorVariable))
				{
					if(selectorVariable is ObjectVariable objVariable
						&& objVariable.Value is Locale localeValue)
					{
						// change language on Unity Localization system
						LocalizationSettings.SelectedLocale = localeValue;
					}
				}

				// Update "{$Selector}" text and extract "selector" collection of string and apply on new language
				localizeStringEvent.StringReference.UpdateTextAsync(label, true, _ =>
				{
					// When updated...
					UAP.UAP_AccessibilityManager.SelectElement(btnSender.gameObject, true);
				});
			}
		}

		public virtual void CloseMenu(Button btnSender)
		{
			// Searches upward from the button, so the nearest BaseMenu (possibly this one) is
			// hidden.
			var menu = btnSender.GetComponentInParent<BaseMenu>();
			if (menu != null)
			{
				menu.Hide();
			}
		}

		[Conditional("UNITY_EDITOR")]
		public virtual void DefineLanguageEditor()
		{
		}

		public virtual void SaveLocaleOnEditor(Locale selectedLocale)
		{
		}

		#endregion

		/**
		 * Private and Protected methods
		 */
		#region Private and Protected methods

		/// <summary>
		/// Subscribe to the selected locale changes of the Unity Localization system
		/// </summary>
		protected virtual void SubscribeListeners()
		{
			// Subscribed on every enable but removed only in OnDestroy, so the handler of an earlier
			// enable is removed first.
			LocalizationSettings.SelectedLocaleChanged -= this.SaveLocaleOnEditor;
			LocalizationSettings.SelectedLocaleChanged += this.SaveLocaleOnEditor;
		}

		/// <summary>
		/// Unsubscribe from: On button (each language) on click events and nested <see cref="LocalizeStringEvent.OnUpdateString"/> string events.
		/// </summary>
		protected virtual void UnSubscribeListeners()
		{
			LocalizationSettings.SelectedLocaleChanged -= this.SaveLocaleOnEditor;

			// Only active buttons are found here, and all their click and string listeners are
			// cleared, including ones assigned in the inspector.
			var buttons = this.GetComponentsInChildren<Button>();
			if (buttons.Length == 0)
			{
				return;
			}

			foreach (var button in buttons)
			{
				button.onClick.RemoveAllListeners();

				var localizeStringEvent = button.GetComponentInChildren<LocalizeStringEvent>();
				if (localizeStringEvent)
				{
					localizeStringEvent.OnUpdateString.RemoveAllListeners();
				}
			}
		}

		/// <summary>
		/// Next time, is used to update the <see cref="LanguagesMenu"/> list (of texts) 
		/// after <see cref="UnityEngine.Localization.LocalizationSettings.InitializationOperation"/> have initialized with the first updated language from persited locale user's language.
		/// </summary>
		/// <param name="operation">The lozalization initialization async oeration</param>
		protected void UpdateSelectorsTexts(AsyncOperationHandle<LocalizationSettings> operation)
		{
			this.UpdateSelectorsTexts();
		}

		/// <summary>
		/// Update each language list option (buttons) to use the corresponding name from the persisted locale user's language
		/// </summary>
		protected void UpdateSelectorsTexts()
		{
			// The stored player locale is cleared before the labels update, so the labels reflect
			// the system locale when that option is on.
			this.ClearPlayerLocale();
			if (this.languageSelectors.Length == 0)
			{
				return;
			}

			foreach (var languageSelector in this.languageSelectors)
			{
				var label = languageSelector.GetComponentInChildren<Text>();
				var localizeStringEvent = languageSelector.GetComponentInChildren<LocalizeStringEvent>();
				// Buttons missing either a label or a LocalizeStringEvent are skipped.
				if (localizeStringEvent == null || label == null)
				{
					continue;
				}

				localizeStringEvent.StringReference.UpdateTextAsync(label);
			}
		}

		protected virtual void ClearPlayerLocale()
		{
			if(!clearPlayerLocale)
			{
				return;
			}


			// Clear player preferences locale data
			PlayerPrefs.DeleteKey(LocalizationManager.Instance.PlayerLocale.PlayerPreferenceKey);

			// Try to re-set the System Locale translations after (expected resets on every game launch, because we don't want to persist the System locale on Awake)
			var availableLocales = LocalizationSettings.AvailableLocales;
			// The system locale may be absent; then the current selection is kept.
			var systemLocale = LocalizationManager.Instance.SystemLocale?.GetStartupLocale(availableLocales);
			if (systemLocale != null)
			{
				LocalizationSettings.SelectedLocale = systemLocale;
			}
		}
		#endregion
	}
}
