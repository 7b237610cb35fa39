/*
 * Keeps a touch zone's Image visible only on mobile: Awake caches the RectTransform if none is set
 * and the Image on this object, then Hide disables that Image on any other platform.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Localization;
using AudioGame.Extensions.Localization;

namespace AudioGame.Mobile
{
    public class UITouchZone : UIVirtualTouchZone
    {
        protected Image imageZone = null;

        private void Awake()
        {
            InitComponents();
            Hide();
        }

        public virtual void InitComponents()
        {
            if (containerRect == null)
            {
                containerRect = GetComponent<RectTransform>();
            }

            imageZone = GetComponent<Image>();
        }

        public virtual void Hide()
        {
            if (!Application.isMobilePlatform && imageZone != null)
            {
                imageZone.enabled = false;
            }
        }
    }
}
