using System;
using System.Linq;
using UnityEngine;
using AudioGame.UI.Menus;
using UnityEngine.InputSystem;
using UAP;
using AudioGame.UnityExtensions;
using UnityPatterns.Singleton;
using UnityPatterns.Factory;

namespace AudioGame.Managers
{
    [RequireComponent(typeof(PlayerInput))]
    public class UIManager : Singleton<UIManager>
    {
        #region Fields
        // Editor fields
        [Header("Managers")]

        [SerializeField, Tooltip("GameManager instance to handle global game events")]
        protected GameManager gameManager;

        /// <summary>
        /// Either menu can be left empty; the methods skip any that are null.
        /// </summary>
        [Header("UI Menus")]

        [SerializeField, Tooltip("The UI gameObject to show the PAUSE menu")]
        protected Menu pauseMenu;

        [SerializeField, Tooltip("The UI gameObject to show the GAME OVER menu")]
        protected Menu gameOverMenu;

        /// <summary>
        /// Always overwritten in Awake by a search of the children that includes inactive ones, so
        /// this serialized value is not kept.
        /// </summary>
        [SerializeField, Tooltip("Menu group panels to find submenus. Leave empty to try find out automatically")]
        protected AccessibleUIGroupRoot[] menus;

        /// <summary>
        /// Prefix match on the name of the last button in the popup, e.g. "CloseButton" matches
        /// "Close".
        /// </summary>
        [Header("Hide submenus")]
        [SerializeField, Tooltip("Names that buttons gameObjects starts of to trigger a hide action")]
        protected string[] exitButtonsName = { "Close", "Cancel", "Exit" };

        /// <summary>
        /// PlayerInput component to allow input handling from it
        /// </summary>
        protected PlayerInput playerInput;
        #endregion // Fields

        #region Properties
        /// <summary>
        /// Is any submenu opened?
        /// </summary>
        public bool IsSubMenuOpened => HasSubMenuOpened((menu) => menu is not PauseMenu);
        #endregion // Properties

        #region MonoBehaviour
        protected override void Awake()
        {
            base.Awake();
            InitComponents();
        }
        #endregion // MonoBehaviour

        #region Methods
        /// <summary>
        /// Find and return the current child group (popup) submenu opened
        /// </summary>
        /// <param name="extraCondition">Any extra condition to apply to search and filter the menus to return</param>
        public virtual BaseMenu GetActiveSubMenu(Func<BaseMenu, bool> extraCondition = null)
        {
            // Popups are taken in hierarchy order, so the last one open counts as topmost.
            if (menus.Length == 0) return default;
            return menus.Where(ActiveSubMenusCondition(extraCondition))
                        .Select(accessibleGroup => accessibleGroup.GetComponent<BaseMenu>())
                        .LastOrDefault();
        }

        /// <summary>
        /// Test if any submenu is opened
        /// </summary>
        /// <param name="extraCondition">Any extra condition to apply to search and filter the menus to return</param>
        public virtual bool HasSubMenuOpened(Func<BaseMenu, bool> extraCondition = null)
        {
            if (menus.Length == 0) return false;
            return menus.Any(ActiveSubMenusCondition(extraCondition));
        }

        /// <summary>
        /// Show PAUSE menu
        /// </summary>
        public virtual void TooglePauseMenu()
        {
            if (gameManager == null) return;

            // Gameplay input is turned off while paused and on again on resume, so the pause menu
            // owns the input.
            if (playerInput != null)
            {
                if (gameManager.IsPaused) playerInput.ActivateInput();
                else playerInput.DeactivateInput();
            }

            if (pauseMenu != null)
            {
                pauseMenu.ToggleVisibility(gameManager.IsPaused);
            }

            // Cuts off speech left over from the menu once play resumes.
            if (!gameManager.IsPaused) UAP_AccessibilityManager.StopSpeaking();

        }

        /// <summary>
        /// Show GAME OVER menu
        /// </summary>
        public virtual void ShowGameOver()
        {
            if (playerInput != null && !playerInput.inputIsActive) playerInput.ActivateInput();

            if (gameOverMenu != null)
            {
                gameOverMenu.Show();
            }
        }

        /// <summary>
        /// Hide submenus that are popup modals in the UI. Look for the last child 
        /// button from any modal opened by testing if it starts with a predefined text
        /// </summary>
        public virtual void HideMenus()
        {
            if (playerInput != null && !playerInput.inputIsActive) playerInput.ActivateInput();

            BaseMenu subMenu = GetActiveSubMenu();
            if (subMenu == null) return;

            // Convention: the last button of a popup is the close button. Clicking it runs its own
            // close logic rather than a plain Hide.
            var btnClose = subMenu.GetComponentsInChildren<AccessibleButton>().LastOrDefault();
            if (btnClose == null)
            {
                subMenu.Hide();
                return;
            }
            var match = exitButtonsName.Where(name => btnClose.gameObject.name.StartsWith(name)).FirstOrDefault();
            if (match != null) btnClose.Interact();
            else subMenu.Hide();
        }
        #endregion // Methods

        #region Private Methods
        /// <summary>
        /// Test if a group/submenu is opened in the hierarchy
        /// </summary>
        /// <param name="extraCondition">Any extra condition to apply to search and filter the menus to return</param>
        protected Func<AccessibleUIGroupRoot, bool> ActiveSubMenusCondition(Func<BaseMenu, bool> extraCondition)
        {
            return (AccessibleUIGroupRoot menu) =>
            {
                // Only groups marked as popup and active in the hierarchy count as open.
                bool opened = menu.m_PopUp && menu.gameObject.activeInHierarchy;
                if (extraCondition != null)
                {
                    opened = opened && extraCondition(menu.GetComponent<BaseMenu>());
                }
                return opened;
            };
        }

        /// <summary>
        /// Initial method to configure required components
        /// </summary>
        protected virtual void InitComponents()
        {
            playerInput = GetComponent<PlayerInput>();
            if (playerInput != null)
            {
                if (SceneExtensions.IsMainScene("Main")) // is game scene?
                {
                    // In the Main scene gameplay input starts off until something activates it.
                    playerInput.DeactivateInput();
                }
            }
            // Includes inactive children so that closed popups are found as well.
            menus = GetComponentsInChildren<AccessibleUIGroupRoot>(true);
            // Call audio manager to not have any crossfade issues while using Screen Reader
            FactoryComponent.Get<IAudioManager>(false); 
        }
        #endregion
    }
}
