// Stand-in for Unity's Input System (UnityEngine.InputSystem): PlayerInput passes a pressed action to the
// handlers wired to it (its per-action events), as started, performed, then canceled, while input is active.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// The phase an action is in when its callback runs.
    /// </summary>
    public enum InputActionPhase
    {
        Waiting,
        Started,
        Performed,
        Canceled
    }

    /// <summary>
    /// A named input action (e.g. "Move", "Interact").
    /// </summary>
    public class InputAction
    {
        /// <summary>
        /// The action's name.
        /// </summary>
        public string name { get; }

        /// <summary>
        /// Makes an action with a name.
        /// </summary>
        public InputAction(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// What a handler receives: the action, its phase and its value.
        /// </summary>
        public struct CallbackContext
        {
            private readonly object value;

            internal CallbackContext(InputAction action, InputActionPhase phase, object value)
            {
                this.action = action;
                this.phase = phase;
                this.value = value;
            }

            /// <summary>
            /// The action that triggered.
            /// </summary>
            public InputAction action { get; }

            /// <summary>
            /// The current phase.
            /// </summary>
            public InputActionPhase phase { get; }

            /// <summary>
            /// True in the started phase.
            /// </summary>
            public bool started => phase == InputActionPhase.Started;

            /// <summary>
            /// True in the performed phase.
            /// </summary>
            public bool performed => phase == InputActionPhase.Performed;

            /// <summary>
            /// The action's value (Vector2 for a stick or arrow keys, float for a button); default when of another type.
            /// </summary>
            public TValue ReadValue<TValue>() where TValue : struct
            {
                return value is TValue v ? v : default;
            }

            /// <summary>
            /// True when a button value is pressed past half-way.
            /// </summary>
            public bool ReadValueAsButton()
            {
                return value is float f && f >= 0.5f;
            }
        }
    }

    /// <summary>
    /// Sends a player's actions to the handlers wired to it.
    /// </summary>
    public class PlayerInput : MonoBehaviour
    {
        /// <summary>
        /// The handlers of one action (wired in the inspector in Unity).
        /// </summary>
        [Serializable]
        public class ActionEvent : UnityEvent<InputAction.CallbackContext>
        {
            /// <summary>
            /// Name of the action these handlers listen to.
            /// </summary>
            public string actionName;
        }

        /// <summary>
        /// The per-action events.
        /// </summary>
        public List<ActionEvent> actionEvents = new List<ActionEvent>();

        /// <summary>
        /// Whether actions reach their handlers. True until DeactivateInput.
        /// </summary>
        public bool inputIsActive { get; private set; } = true;

        /// <summary>
        /// Whether the control scheme stays as it is when another device is used.
        /// </summary>
        public bool neverAutoSwitchControlSchemes { get; set; }

        /// <summary>
        /// Lets actions reach their handlers again.
        /// </summary>
        public void ActivateInput()
        {
            inputIsActive = true;
        }

        /// <summary>
        /// Stops actions from reaching their handlers.
        /// </summary>
        public void DeactivateInput()
        {
            inputIsActive = false;
        }

        /// <summary>
        /// Host-side: wires a handler to an action (adds an event for it).
        /// </summary>
        public ActionEvent AddActionEvent(string actionName, UnityAction<InputAction.CallbackContext> handler)
        {
            var actionEvent = new ActionEvent { actionName = actionName };
            actionEvent.AddPersistentListener(handler);
            actionEvents.Add(actionEvent);
            return actionEvent;
        }

        /// <summary>
        /// Host-side: the player pushes a stick or arrow keys for an action with a value.
        /// </summary>
        public void Press(string actionName, Vector2 value)
        {
            Send(actionName, value, default(Vector2));
        }

        /// <summary>
        /// Host-side: the player presses and releases a button action.
        /// </summary>
        public void Press(string actionName)
        {
            Send(actionName, 1f, 0f);
        }

        /// <summary>
        /// Calls the action's events with started and performed (value), then canceled (released value),
        /// only while input is active and this component is enabled.
        /// </summary>
        private void Send(string actionName, object value, object released)
        {
            if (!inputIsActive || !isActiveAndEnabled)
            {
                return;
            }
            var action = new InputAction(actionName);
            foreach (var phase in new[] { InputActionPhase.Started, InputActionPhase.Performed, InputActionPhase.Canceled })
            {
                var context = new InputAction.CallbackContext(action, phase, phase == InputActionPhase.Canceled ? released : value);
                foreach (var actionEvent in actionEvents.ToArray())
                {
                    if (actionEvent.actionName == actionName)
                    {
                        // As the Input System does, an exception in a handler is logged, not thrown.
                        try
                        {
                            actionEvent.Invoke(context);
                        }
                        catch (Exception e)
                        {
                            Debug.LogException(e);
                        }
                    }
                }
            }
        }
    }
}
