using UnityEngine;
using AudioGame.UI.Menus;
using System.Collections.Generic;
using System.Diagnostics;
using AudioGame.Audio;
using UnityEngine.InputSystem;
using AudioGame.Environment.Buttons.ScriptableObjects;
using AudioGame.UnityExtensions;
using AudioGame.Environment.Directions.ScriptableObjects;

/// <summary>
/// Input manager for processing input data and call events for Player and UI, abstracting from InputSystem
/// </summary>
namespace AudioGame.Managers
{
    /// <summary>
    /// A ScriptableObject asset, so one shared instance carries these event subscriptions across
    /// every scene that references it.
    /// </summary>
    [CreateAssetMenu(fileName = "InputManager", menuName = "AudioGame/ScriptableObjects/Input/" + nameof(InputManager))]
    public class InputManager : ScriptableObject
    {
        /// <summary>
        /// May be left unassigned; every use below checks it for null first.
        /// </summary>
        [SerializeField, Tooltip("The GameManager singleton instance")]
        protected GameManager gameManager;

        #region Public Properties
        /// <summary>
        /// The GameManager instance
        /// </summary>
        public GameManager GameManager => gameManager;
        /// <summary>
        /// Move directions read from input system
        /// </summary>
        public List<MoveDirection> MoveDirections { get; set; } = new List<MoveDirection>();
        /// <summary>
        /// Input buttons to be loaded from assets (resources) as arrays of objects, each one referencing a device button name
        /// </summary>
        public List<InteractButton> InteractButtons { get; set; } = new List<InteractButton>();
        /// <summary>
        /// The selectable directions. Directional arrows, but non positional. This means up, right, down, left only
        /// </summary>
        public List<SelectionDirection> DirectionWays { get; set; } = new List<SelectionDirection>();
        #endregion

        #region Callbacks
        /// <summary>
        /// Events dispatch at right time according to user input 
        /// </summary>
        public UnityEngine.Events.UnityAction<MoveDirection> OnMoveDirection;
        /// <summary>
        /// Raised only for buttons found in InteractButtons by action name; unmatched actions raise
        /// nothing.
        /// </summary>
        public UnityEngine.Events.UnityAction<InteractButton> OnButtonPress;
        /// <summary>
        /// Raised after GameManager.TriggerExit, and still raised when no GameManager is assigned.
        /// </summary>
        public UnityEngine.Events.UnityAction OnExitPress;
        public UnityEngine.Events.UnityAction<SelectionDirection> OnSelectDirection;
        public UnityEngine.Events.UnityAction OnConfirmAction;
        #endregion

        #region Input System
        /// <summary>
        /// The Conditional attribute removes calls to these handlers from callers compiled without
        /// ENABLE_INPUT_SYSTEM; the methods themselves stay, so PlayerInput can still bind them.
        /// </summary>
        [Conditional("ENABLE_INPUT_SYSTEM")]
        public virtual void OnMove(InputAction.CallbackContext context)
        {
            // Only the started phase is handled, so one stick push or key press gives one move
            // event rather than one per frame.
            if (context.started)
            {
                // CreateFrom returns null for a vector that matches no entry in MoveDirections,
                // and such input is dropped.
                MoveDirection direction = MoveDirection.CreateFrom(context.ReadValue<Vector2>(), MoveDirections);
                if (direction != null) OnMoveDirection?.Invoke(direction);
            }
        }

        /// <summary>
        /// Same flow as OnMove, but it maps onto the four DirectionWays for selection instead of
        /// movement.
        /// </summary>
        [Conditional("ENABLE_INPUT_SYSTEM")]
        public virtual void OnMoveFromGraph(InputAction.CallbackContext context)
        {
            if (context.started)
            {
                SelectionDirection direction = SelectionDirection.CreateFrom(context.ReadValue<Vector2>(), DirectionWays);
                if (direction != null) OnSelectDirection?.Invoke(direction);
            }
        }

        [Conditional("ENABLE_INPUT_SYSTEM")]
        public virtual void OnInteract(InputAction.CallbackContext context)
        {
            // Uses performed rather than started, so hold or tap interactions on the action finish
            // before a button fires.
            if (!context.performed) return;

            // The button is looked up by the action name, so an InteractButtons entry must share
            // its action's name.
            InteractButton button = InteractButton.CreateFrom(context.action.name, InteractButtons);
            if (button != null) OnButtonPress?.Invoke(button);
        }

        [Conditional("ENABLE_INPUT_SYSTEM")]
        public virtual void OnCloseApplication(InputAction.CallbackContext context)
        {
            if (context.performed)
            {
                if (gameManager != null) gameManager.TriggerExit();
                OnExitPress?.Invoke();
            }
        }

        [Conditional("ENABLE_INPUT_SYSTEM")]
        public virtual void OnPause(InputAction.CallbackContext context)
        {
            // Pause toggles only while the GameManager allows it; with no GameManager the press is
            // ignored.
            if (context.performed && gameManager != null && gameManager.IsPauseEnabled)
            {
                gameManager.TooglePause(PauseGroupsAction.NONE);
            }
        }

        [Conditional("ENABLE_INPUT_SYSTEM")]
        public virtual void OnBackOrCancel(InputAction.CallbackContext context)
        {
            if (context.performed)
            {
                // True when a popup other than the pause menu itself is open.
                bool hasSubMenuOpened = UIManager.Instance.IsSubMenuOpened;
                // Back unpauses only in the Main scene, with no other popup open and the game
                // paused; in every other case it closes the topmost popup instead.
                if (SceneExtensions.IsMainScene("Main") && !hasSubMenuOpened && gameManager != null && gameManager.IsPaused)
                {
                    gameManager.TooglePause(PauseGroupsAction.NONE);
                }
                else
                {
                    // UIManager.Instance must exist here; no null check guards it.
                    UIManager.Instance.HideMenus();
                }
            }
        }

        [Conditional("ENABLE_INPUT_SYSTEM")]
        public virtual void OnConfirm(InputAction.CallbackContext context)
        {
            // Fires once, on press start, and only when the value reads as pressed.
            if (context.started && context.ReadValueAsButton())
            {
                OnConfirmAction?.Invoke();
            }
        }
        #endregion // Input System
    }
}
