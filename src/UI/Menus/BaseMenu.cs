using UnityEngine;
using UnityEngine.UI;

namespace AudioGame.UI.Menus
{
	public abstract class BaseMenu : MonoBehaviour
	{
		/// <summary>
		/// Fast show the menu (without any animation)
		/// </summary>
		public virtual void Show()
		{
			this.ToggleVisibility(true);
		}

		/// <summary>
		/// Fast hide the menu (without any animation)
		/// </summary>
		public virtual void Hide()
		{
			// Relies on the default argument false to hide.
			this.ToggleVisibility();
		}

		/// <summary>
		/// Fast toggle the visibility of the menu (without any animation)
		/// </summary>
		public virtual void ToggleVisibility(bool active = false)
		{
			// A menu placed under an Image panel (with a CanvasRenderer) toggles that whole panel
			// instead of itself.
			if(transform.parent != null 
				&& transform.parent.GetComponent<CanvasRenderer>() != null
				&& transform.parent.TryGetComponent(out Image parent))
			{
				parent.gameObject.SetActive(active);
			}
			else
			{
				gameObject.SetActive(active);
			}
		}
	}
}
