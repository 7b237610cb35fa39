/*
 * Switches between two touch input canvases, one holding virtual joysticks and one holding touch
 * zones, based on a dropdown index. Awake picks each canvas as the first entry whose children,
 * inactive ones included, hold that control, and it searches the whole scene when the list is
 * empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using StarterAssets;

namespace AudioGame.UI.DebugDev
{
	public class UIControlsSettings : MonoBehaviour
	{
		public List<UICanvasControllerInput> canvasInputs;

		private Dropdown dropdown;
		private UICanvasControllerInput touchJoysticks;
		private UICanvasControllerInput touchZones;

		private void Awake()
		{
			if (this.canvasInputs.Count == 0)
			{
				this.canvasInputs = FindObjectsOfType<UICanvasControllerInput>(true).ToList();
			}

			this.touchJoysticks = this.canvasInputs.Find(input =>
			{
				return input.GetComponentInChildren<UIVirtualJoystick>(true) != null;
			});

			this.touchZones = this.canvasInputs.Find(input =>
			{
				return input.GetComponentInChildren<UIVirtualTouchZone>(true) != null;
			});

			this.dropdown = GetComponentInChildren<Dropdown>();
		}

		public virtual void ChangeInputs(int value)
		{
			if (this.dropdown != null)
			{
				// Index 0 shows the joysticks and hides the zones, index 1 does the reverse, and
				// any other value changes nothing.
				if (value == 0)
				{
					this.touchJoysticks.gameObject.SetActive(true);
					this.touchZones.gameObject.SetActive(false);
				}

				if (value == 1)
				{
					this.touchJoysticks.gameObject.SetActive(false);
					this.touchZones.gameObject.SetActive(true);
				}
			}
		}
	}
}
