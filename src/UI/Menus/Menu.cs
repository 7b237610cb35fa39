/*
 * A settings menu that saves its sliders and input fields to PlayerPrefs, keyed by each field's
 * parent name, and can restore them from PlayerPrefs or the audio manager. Change listeners are
 * added on enable and removed on disable, and disabling also clears the dirty flag, so saving and
 * discarding only act on edits made since the last enable. It also wires menu items to scene loads
 * that run an optional action and then unpause and reset the game state.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using UnityPatterns.Singleton;
using UnityPatterns.Factory;

using AudioGame.Audio;
using AudioGame.UnityExtensions;
using AudioGame.Managers;


namespace AudioGame.UI.Menus
{
	public class Menu : BaseMenu
	{
		[SerializeField]
		[Tooltip("UI fields to be saved as player settings (in PlayerPrefs)")]
		protected List<Selectable> settingsItems = new List<Selectable>();

		/// <summary>
		/// Set by any value change on a tracked slider or input field; SaveAllSettings and
		/// DiscardAllChanges do nothing while it is false.
		/// </summary>
		public bool IsDirty { get; protected set; }

		[Header("Fill values")]
		[SerializeField]
		[Tooltip("Populate the UI settings fields from PlayerPrefs stored values? (if exists)")]
		protected bool populateValuesFromPrefs;

		[Header("Settings storage")]
		[SerializeField]
		[Tooltip("Clear all settings from PlayerPrefs when the menu starts (Only for development tests)")]
		protected bool clearOnStart;

		[SerializeField]
		[Tooltip("Load initial volumes defined in audio middleware studio? (e.g FMOD Studio Editor)")]
		protected bool loadVolumesFromMiddleware;

		[Header("Scene Loaders")]
		[SerializeField]
		[Tooltip("A simple gameObject or a 'splash screen' to indicate that a new scene is loading")]
		protected GameObject loadingIndicator;

		[SerializeField]
		[Tooltip("Add here menu itens that should open a new scene")]
		protected List<OpenSceneItem> openSceneItems;

		protected IAudioManager audioManager;
		protected GameManager gameManager;


		protected virtual void Awake()
		{
			this.audioManager = FactoryComponent.Get<IAudioManager>(false);
			this.gameManager = FactoryComponent.Get<GameManager>(false);
		}

		protected virtual void OnEnable()
		{
			this.SubscribeItemListeners();
		}

		protected virtual void OnDisable()
		{
			this.UnSubscribeItemsListeners();
			this.IsDirty = false;
		}

		protected virtual void Start()
		{
			if (this.populateValuesFromPrefs)
			{
				// Passes true, so fields already moved away from their defaults keep their values;
				// see PopulateValueFrom.
				this.PopulateAll(this.settingsItems, changeValuesWhenStart: true);
			}
		}

		public virtual void SaveAllSettings()
		{
			if (this.IsDirty && this.settingsItems.Count > 0)
			{
				foreach (var item in settingsItems)
				{
					this.SaveValueFrom(item);
				}
			}
		}

		public virtual void SaveValueFrom(Selectable selectableItem)
		{
			// Save all seekbar settings value on memory cache
			if (selectableItem is Slider seekBar)
			{
				// Needs a parent object, whose name is the key, the same key PopulateValueFrom
				// reads.
				PlayerPrefs.SetFloat(seekBar.transform.parent.name, seekBar.value);
			}

			// Save all textbox settings value on memory cache
			else if (selectableItem is InputField textBox)
			{
				PlayerPrefs.SetString(textBox.transform.parent.name, textBox.text);
			}
		}

		public virtual void DiscardAllChanges()
		{
			if (this.IsDirty && this.settingsItems.Count > 0)
			{
				// Fields are reloaded through their notifying setters, so while listeners are
				// attached this sets IsDirty again.
				this.settingsItems.ForEach(item =>
				{
					this.PopulateValueFrom(item);
				});
			}
		}

		public virtual void PopulateAll(List<Selectable> items, bool changeValuesWhenStart = false)
		{
			if (items.Count == 0)
			{
				return;
			}

			foreach (var item in items)
			{
				this.PopulateValueFrom(item, changeValuesWhenStart);
			}
		}

		/// <summary>
		/// Returns whether the field was written. A slider starts from its max value, and an input
		/// field from its current text. A stored PlayerPrefs value replaces that default, or, when
		/// there is none and loadVolumesFromMiddleware is set, the audio manager's percentage
		/// volume does.
		/// </summary>
		public virtual bool PopulateValueFrom(Selectable selectableItem, bool firstTime = false)
		{
			var name = selectableItem.transform.parent.name;
			var hasChanged = false;

			if (selectableItem is Slider seekBar)
			{
				var defaultVolume = seekBar.maxValue;
				if (PlayerPrefs.HasKey(name))
				{
					defaultVolume = PlayerPrefs.GetFloat(name, seekBar.maxValue);
				}
				else if(this.audioManager != null && this.loadVolumesFromMiddleware)
				{
					defaultVolume = (float)this.audioManager.GetPercentageVolume(name);
				}

				if (firstTime)
				{
					// On the first fill, a slider is written only while it still sits at its max
					// value. For example, a slider at 1 of max 1 takes a stored 0.4, but one at
					// 0.7 is kept. The write skips the change event, so the menu isn't marked
					// dirty.
					if(seekBar.value != seekBar.maxValue)
					{
						hasChanged = false;
						return hasChanged;
					}
					else
					{
						seekBar.SetValueWithoutNotify(defaultVolume);
					}
				}
				else
				{
					seekBar.value = defaultVolume;
				}

				hasChanged = true;
			}
			else if (selectableItem is InputField textBox)
			{
				var defaultText = textBox.text;
				if (PlayerPrefs.HasKey(name))
				{
					defaultText = PlayerPrefs.GetString(name);
				}
				else if (this.audioManager != null && this.loadVolumesFromMiddleware)
				{
					defaultText = this.audioManager.GetPercentageVolume(name).ToString();
				}

				if (firstTime)
				{
					// Same rule for text: on the first fill, only an empty field is written.
					if(!string.IsNullOrEmpty(textBox.text))
					{
						hasChanged = false;
						return hasChanged;
					}
					else
					{
						textBox.SetTextWithoutNotify(defaultText);
					}
				}
				else
				{
					textBox.text = defaultText;
				}

				hasChanged = true;
			}

			return hasChanged;
		}

		/// <summary>
		/// With unsaved changes and a dialog given, it shows the dialog, first instantiating it
		/// under this menu's parent if it is a prefab, and lets a dialog menu register its handlers
		/// on the shown instance. Otherwise it just hides this menu.
		/// </summary>
		public virtual void ShowIfChanged(GameObject dialog = null)
		{
			if (this.IsDirty && dialog != null)
			{
				var copy = dialog;
				if(dialog.IsPrefab())
				{
					copy = Instantiate(dialog, transform.parent);
				}

				if(copy.TryGetComponent(out Menu popup) 
					&& popup is IDialogMenuActions dialogMenuHandles)
				{
					dialogMenuHandles.RegisterHandles(dialog: copy);
				}

				// a popup can be prefab or just a modal dialog on scene
				copy.SetActive(true);
			}
			else
			{
				this.Hide();
			}
		}

		protected virtual void OnLoadScene()
		{
			if(this.gameManager != null)
			{
				if (this.gameManager.IsPaused)
				{
					this.gameManager.TooglePause(PauseGroupsAction.NONE);
				}

				this.gameManager.ResetGameState();
			}
		}

		[Conditional("UNITY_EDITOR")]
		protected virtual void ClearAllPrefs()
		{
			if (this.clearOnStart)
			{
				PlayerPrefs.DeleteAll();
			}
		}

		protected virtual void SubscribeItemListeners()
		{
			if (this.settingsItems.Count == 0)
			{
				// An empty list is filled with every Selectable child; only sliders and input
				// fields get listeners, and other kinds stay in the list unused.
				settingsItems = GetComponentsInChildren<Selectable>().ToList();
			}

			if (this.settingsItems.Count > 0)
			{
				this.settingsItems.ForEach(item =>
				{
					if(item is Slider seekBar)
					{
						seekBar.onValueChanged.AddListener(this.MarkAsDirty);
					}
					else if(item is InputField textBox)
					{
						textBox.onValueChanged.AddListener(this.MarkAsDirty);
					}
				});
			}

			if (this.openSceneItems.Count > 0)
			{
				foreach(var item in this.openSceneItems)
				{
					if(item.menuItem == null)
					{
						continue;
					}

					item.menuItem.m_OnInteractionStart.AddListener(() =>
					{
						// A non-empty scenePath takes precedence over the scene reference's path.
						var sceneToLoad = (!string.IsNullOrEmpty(item.scenePath)) ? item.scenePath : item.sceneReference.ScenePath;
						SceneLoaderManager.Instance.Load(sceneToLoad, onLoad: () =>
						{
							// The after-load action is invoked only when it has persistent
							// listeners, and the game state is reset after it.
							if (item.afterLoadAction != null
								&& item.afterLoadAction.GetPersistentEventCount() > 0)
							{
								item.afterLoadAction.Invoke();
							}

							this.OnLoadScene();
						});
					});
				}
			}
		}

		protected virtual void UnSubscribeItemsListeners()
		{
			if (this.settingsItems.Count > 0)
			{
				this.settingsItems.ForEach(item =>
				{
					if (item is Slider seekBar)
					{
						seekBar.onValueChanged.RemoveListener(this.MarkAsDirty);
					}
					else if (item is InputField textBox)
					{
						textBox.onValueChanged.RemoveListener(this.MarkAsDirty);
					}
				});
			}

			if (this.openSceneItems.Count > 0)
			{
				this.openSceneItems.ForEach(item =>
				{
					if(item.menuItem != null)
					{
						// Removes every listener on the item's interaction event, not only the one
						// added in SubscribeItemListeners.
						item.menuItem.m_OnInteractionStart.RemoveAllListeners();
					}
				});
			}
		}

		protected virtual void MarkAsDirty(string value)
		{
			this.IsDirty = true;
		}

		protected virtual void MarkAsDirty(float value)
		{
			this.MarkAsDirty(value.ToString());
		}
	}
}
