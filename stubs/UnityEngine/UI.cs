// Stand-in for Unity's UI components (UnityEngine.UI, UnityEngine.EventSystems) and CanvasRenderer:
// the values the game reads and writes, and the change events of Slider and InputField. Nothing is drawn.
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>Marks a UI object as drawn on a canvas.</summary>
    public sealed class CanvasRenderer : Component
    {
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Base of every UI component.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    /// <summary>A UI element that is drawn.</summary>
    public abstract class Graphic : UIBehaviour
    {
        /// <summary>Tint of the element.</summary>
        public Color color = Color.white;
    }

    /// <summary>A text label.</summary>
    public class Text : Graphic
    {
        /// <summary>The shown text.</summary>
        public string text = "";

        /// <summary>Font style of the text.</summary>
        public FontStyle fontStyle;
    }

    /// <summary>An image; hiding it is done with <see cref="Behaviour.enabled"/>.</summary>
    public class Image : Graphic
    {
    }

    /// <summary>Base of the UI controls a player can select.</summary>
    public class Selectable : UIBehaviour
    {
    }

    /// <summary>A push button.</summary>
    public class Button : Selectable
    {
        /// <summary>Raised when the button is clicked.</summary>
        public UnityEvent onClick = new UnityEvent();
    }

    /// <summary>A list of options to pick one from.</summary>
    public class Dropdown : Selectable
    {
    }

    /// <summary>A value between <see cref="minValue"/> and <see cref="maxValue"/> set by dragging.</summary>
    public class Slider : Selectable
    {
        /// <summary>The event type of <see cref="onValueChanged"/>.</summary>
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float m_MinValue;

        [SerializeField]
        private float m_MaxValue = 1f;

        [SerializeField]
        private float m_Value;

        [SerializeField]
        private SliderEvent m_OnValueChanged = new SliderEvent();

        /// <summary>Highest value; the value is clamped again when it changes.</summary>
        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                m_MaxValue = value;
                Set(m_Value, true);
            }
        }

        /// <summary>The value, clamped to the range; setting a different one raises <see cref="onValueChanged"/>.</summary>
        public float value
        {
            get => m_Value;
            set => Set(value, true);
        }

        /// <summary>Raised with the new value when it changes.</summary>
        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>Sets the value without raising <see cref="onValueChanged"/>.</summary>
        public void SetValueWithoutNotify(float input) => Set(input, false);

        private void Set(float input, bool notify)
        {
            var clamped = input < m_MinValue ? m_MinValue : input > m_MaxValue ? m_MaxValue : input;
            if (clamped == m_Value)
            {
                return;
            }

            m_Value = clamped;
            if (notify)
            {
                m_OnValueChanged?.Invoke(clamped);
            }
        }
    }

    /// <summary>A text box the player types into.</summary>
    public class InputField : Selectable
    {
        /// <summary>The event type of <see cref="onValueChanged"/>.</summary>
        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private string m_Text = "";

        [SerializeField]
        private OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        /// <summary>The text; setting a different one raises <see cref="onValueChanged"/>.</summary>
        public string text
        {
            get => m_Text;
            set => Set(value, true);
        }

        /// <summary>Raised with the new text when it changes.</summary>
        public OnChangeEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>Sets the text without raising <see cref="onValueChanged"/>.</summary>
        public void SetTextWithoutNotify(string input) => Set(input, false);

        private void Set(string input, bool notify)
        {
            input ??= "";
            if (input == m_Text)
            {
                return;
            }

            m_Text = input;
            if (notify)
            {
                m_OnValueChanged?.Invoke(input);
            }
        }
    }
}
