// Stand-in for the UAP accessibility plug-in (namespace UAP): a screen reader that prints what it
// would say as "[UAP] text", and the accessible UI elements it reads.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UAP
{
    /// <summary>
    /// The screen reader.
    /// </summary>
    public static class UAP_AccessibilityManager
    {
        private static UAP_BaseElement selected;

        /// <summary>
        /// Host-side: the text spoken last, or null.
        /// </summary>
        public static string LastSpoken { get; private set; }

        /// <summary>
        /// Host-side: true from a spoken text until <see cref="StopSpeaking"/>.
        /// </summary>
        public static bool IsSpeaking { get; private set; }

        /// <summary>
        /// Host-side: the language last set with <see cref="SetLanguage"/>.
        /// </summary>
        public static string CurrentLanguage { get; private set; }

        /// <summary>
        /// Sets the language of the voice, e.g. "English".
        /// </summary>
        public static void SetLanguage(string language)
        {
            CurrentLanguage = language;
            Console.WriteLine($"[UAP] language: {language}");
        }

        /// <summary>
        /// Cuts off the current speech.
        /// </summary>
        public static void StopSpeaking() => IsSpeaking = false;

        /// <summary>
        /// Moves the focus to the accessible element on a GameObject and reads it.
        /// </summary>
        public static void SelectElement(GameObject element, bool forceRepeatItem)
        {
            if (element != null && element.TryGetComponent(out UAP_BaseElement item))
            {
                item.SelectItem(forceRepeatItem);
            }
        }

        internal static void Select(UAP_BaseElement element, bool forceRepeatItem, string text)
        {
            if (element == selected && !forceRepeatItem)
            {
                return;
            }
            selected = element;
            LastSpoken = text;
            IsSpeaking = true;
            Console.WriteLine($"[UAP] {text}");
        }
    }

    /// <summary>
    /// An element the screen reader can focus and read.
    /// </summary>
    public class UAP_BaseElement : MonoBehaviour
    {
        /// <summary>
        /// Raised when the player interacts with the element.
        /// </summary>
        public UnityEvent m_OnInteractionStart = new UnityEvent();

        /// <summary>
        /// Focuses this element and reads its text (its or a child's Text, else its name); an element
        /// already focused is read again only when forced.
        /// </summary>
        public void SelectItem(bool forceRepeatItem)
        {
            Text label = GetComponentInChildren<Text>();
            UAP_AccessibilityManager.Select(this, forceRepeatItem, label != null ? label.text : gameObject.name);
        }
    }

    /// <summary>
    /// A text the screen reader reads.
    /// </summary>
    public class AccessibleLabel : UAP_BaseElement
    {
    }

    /// <summary>
    /// A button the screen reader reads and the player activates.
    /// </summary>
    public class AccessibleButton : UAP_BaseElement
    {
        /// <summary>
        /// Raises <see cref="UAP_BaseElement.m_OnInteractionStart"/> and clicks the Button on this object, if any.
        /// </summary>
        public void Interact()
        {
            m_OnInteractionStart.Invoke();
            if (TryGetComponent(out Button button))
            {
                button.onClick.Invoke();
            }
        }
    }

    /// <summary>
    /// The root of a group of accessible elements, such as a menu.
    /// </summary>
    public class AccessibleUIGroupRoot : MonoBehaviour
    {
        /// <summary>
        /// True for a popup over the rest of the UI.
        /// </summary>
        public bool m_PopUp;

        /// <summary>
        /// A popup that opens is read out: its first element is selected.
        /// </summary>
        private void OnEnable()
        {
            if (m_PopUp)
            {
                GetComponentInChildren<UAP_BaseElement>()?.SelectItem(true);
            }
        }
    }
}
