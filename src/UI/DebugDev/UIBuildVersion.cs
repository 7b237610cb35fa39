/*
 * Shows the application version in a UI Text, prefixed by a label. Awake finds and activates the
 * text, and Start fills it in, which works because ChangeText needs the text active and enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace AudioGame.UI.DebugDev
{
	public class UIBuildVersion : MonoBehaviour
	{
		[Header("GameObjects")]
		[SerializeField]
		[Tooltip("Game object with 'Text' component to display the version")]
		private Text versionText;

		[SerializeField]
		[Tooltip("Optional version label prefix (e.g Alpha, Beta..)")]
		private string label = "Beta";

		private void Awake()
		{
			this.InitComponents();
			this.DisplayOrHide();
		}

		private void Start()
		{
			this.ChangeText();
		}

		public virtual void ChangeText()
		{
			if(this.versionText != null && versionText.isActiveAndEnabled)
			{
				var prefix = label;
				// An empty label adds no colon, giving " v1.2"; the default "Beta" gives "Beta:
				// v1.2".
				if (label.Length > 0)
				{
					prefix += ":";
				}

				versionText.text = prefix + " v" + Application.version;
			}
		}

		public virtual void DisplayOrHide()
		{
			if (this.versionText != null)
			{
				this.versionText.gameObject.SetActive(true);
			}
		}

		public virtual void InitComponents()
		{
			if (this.versionText == null)
			{
				// Passing true also finds an inactive Text, which DisplayOrHide then activates.
				this.versionText = this.GetComponentInChildren<Text>(true);
			}
		}
	}
}
