/*
 * Drives the player in an audio game: input events change a choice in the current Area and confirm
 * it, and a correct confirmation turns the player before interacting, while any other confirmation
 * interacts in place. Visited areas sit on a stack whose top is read as the area the player is in;
 * FinishedInteraction pushes a new destination and saves the game. BlockPlayer and UnblockPlayer
 * switch the GameManager state and the describing and interacting flags, and those flags decide
 * whether a press during the INTERACTING state raises a skip event. A separate path walks a node
 * graph, where SelectDirection records a destination that ConfirmAction then moves to. Handlers
 * are attached in OnEnable and detached in OnDisable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Localization;
using GraphProcessor;
using AudioGame.Audio;
using AudioGame.Environment;
using AudioGame.Environment.Data;
using AudioGame.Environment.Buttons.ScriptableObjects;
using AudioGame.Environment.Directions.ScriptableObjects;
using AudioGame.Environment.Graphs.Nodes;
using AudioGame.Environment.Graphs;
using AudioGame.Extensions.Localization;
using AudioGame.Managers;
using UnityPatterns.Factory;
using UnityPatterns.Singleton;

namespace AudioGame.Player
{
    /// <summary>
    /// InitComponents takes PlayerInput from this object, and TogglePause and FinishedGame switch
    /// input off and on through it.
    /// </summary>
    [RequireComponent(typeof(PlayerInput))]
    public class ListenController : MonoBehaviour
    {
        #region Fields

        /// <summary>
        /// Passed as the first argument of the localized debug messages.
        /// </summary>
        protected const string TAG = "ListenController/Player";

        #region Header: Managers

        [Header("Managers")]

        [SerializeField] protected InputManager inputManager = null;

        /// <summary>
        /// When assigned, Awake calls Init on it; otherwise Awake fetches one through
        /// FactoryComponent. Many methods skip their GameManager calls when it is null.
        /// </summary>
        [SerializeField, Tooltip("The GameManager singleton instance. Leave this empty if you're using only one .asset for the whole game")]
        protected GameManager gameManager = null;

        #endregion

        #region Header: Movement

        [Header("Movement")]

        [SerializeField] protected List<MoveDirection> moveDirections = null;

        /// <summary>
        /// Handed to the InputManager as DirectionWays in InitComponents, but only when the list
        /// has items.
        /// </summary>
        [SerializeField] protected List<SelectionDirection> directionWays = null;

        /// <summary>
        /// Order matters: index i stands for a yaw of i * 90 degrees, which both the direction hint
        /// rounding and TurnPlayer's target use, and the list is passed to
        /// SelectionDirection.InformOrientation.
        /// </summary>
        [SerializeField, Tooltip("All possible orientations in ORDER")]
        protected List<OrientationDirection> orientations = new List<OrientationDirection> {
            new OrientationDirection { direction = "front" },
            new OrientationDirection { direction = "right" },
            new OrientationDirection { direction = "back" },
            new OrientationDirection { direction = "left" },
        };

        /// <summary>
        /// Set by InitGraph from a SceneGraphBehaviour on this object; when there is none it stays
        /// null and no graph node becomes current at start.
        /// </summary>
        protected NodeGraph graphAreas = null;
        #endregion

        #region Header: Interaction

        /// <summary>
        /// Handed to the InputManager in InitComponents, but only when the list has items.
        /// </summary>
        [SerializeField] protected List<InteractButton> interactButtons = null;

        /// <summary>
        /// Updated by InitComponents from a graph node, by FinishedInteraction and by LoadGame. The
        /// pause, direction hint and confirm events read this field, while choice handling reads
        /// the top of visitedAreas.
        /// </summary>
        [SerializeField, Tooltip("Player's current Area. Also, the initial Area if not in PlayMode")]
        protected Area currentArea = default;

        #endregion

        #region Header: Debug

        [Header("Debug")]

        [SerializeField, Tooltip("Table reference with strings for player debug messages (e.g messages on Unity Console)")]
        protected LocalizedString debugLocalizedString = new LocalizedString();

        #endregion

        /// <summary>
        /// Reference to PlayerInput
        /// </summary>
        protected PlayerInput playerInput = null;

        /// <summary>
        /// Node the graph navigation stands on; set from the graph's initial node and afterwards
        /// only in MoveTo's transition callback.
        /// </summary>
        public AreaNode CurrentAreaNode { get; protected set; }

        /// <summary>
        /// Direction name and node last returned by SelectionDirection.InformOrientation;
        /// ConfirmAction moves to its node, and MoveTo's callback resets it.
        /// </summary>
        public (string direction, BaseNode destination) SelectedDestination { get; set; }
        /// <summary>
        /// Pending way-back target with a public setter; ConfirmAction prefers it over
        /// SelectedDestination, and both ConfirmAction and SelectDirection clear it.
        /// </summary>
        public (string direction, BaseNode destination) BackDestination { get; set; }

        /// <summary>
        /// Built in InitComponents, which Start runs before StartIntroduction; every method that
        /// calls Peek needs at least one area pushed.
        /// </summary>
        protected Stack<Area> visitedAreas = null;

        /// <summary>
        /// -1 means nothing is chosen; MoveDirection.SelectChoice computes each new value from the
        /// previous one.
        /// </summary>
        protected int currentChoice = -1;

        /// <summary>
        /// BlockPlayer makes exactly one of these two flags true and UnblockPlayer clears both; the
        /// pair decides which skip event a press raises while the game is INTERACTING.
        /// </summary>
        protected bool isDescribing = false;
        protected bool isInteracting = false;

        /// <summary>
        /// Used by StartIntroduction, which detaches its controller while a loaded pose is applied.
        /// </summary>
        protected Animator animator;

        #endregion

        #region Actions

        /// <summary>
        /// Called when player changes area. Paramaters: currentArea, destinationArea, transform
        /// </summary>
        public static Action<Area, Area, Transform> OnChangeArea;

        /// <summary>
        /// Called when game starts. Parameter destinationArea
        /// </summary>
        public static Action<Area> OnStartGame;

        /// <summary>
        /// Parameters: selected choice index to audio, currentArea
        /// </summary>
        public static Action<int, Area> OnChangeChoice;

        /// <summary>
        /// Parameters: selected choice index to audio, currentArea
        /// </summary>
        public static Action<int, Area> OnInteractWithChoice;

        /// <summary>
        /// Parameters: current area, index of the current orientation in the list "orientations"
        /// </summary>
        public static Action<Area, int> OnDirectionHint;

        /// <summary>
        /// Raised after a correct confirmation, just before the turn coroutine starts.
        /// </summary>
        public static Action OnPlayerRotating;

        /// <summary>
        /// Parameters: current Area
        /// </summary>
        public static Action<Area> OnEndGame;

        /// <summary>
        /// Raised when a move is pressed during a description, with the top visited area and the
        /// pressed direction; FinishedSkipFromOption later passes a direction back into
        /// TriggerSelectOption.
        /// </summary>
        public static Action<Area, MoveDirection> OnSkipEventFromOption;

        /// <summary>
        /// Raised with a null button when an interaction is skipped, and with the pressed button
        /// when a description is skipped.
        /// </summary>
        public static Action<Area, InteractButton> OnSkipEventFromInteraction;

        /// <summary>
        /// Parameters: True when player is interacting, false otherwise
        /// </summary>
        public static Action<bool> OnPlayerInteracting;

        /// <summary>
        /// Parameters: current Area
        /// </summary>
        public static Action<Area> OnPlayerConfirmInteraction;
        #endregion

        #region MonoBehaviour Functions

        /// <summary>
        /// Resolving the manager here matters because OnEnable, which runs right after Awake,
        /// attaches TogglePause to its OnPause only when it is non-null.
        /// </summary>
        void Awake()
        {
            if (gameManager != null)
            {
                gameManager.Init();
            }
            else
            {
                gameManager = FactoryComponent.Get<GameManager>(false);
            }
        }

        /// <summary>
        /// InitComponents must come first, since StartIntroduction reads the visitedAreas stack and
        /// the animator that it sets up.
        /// </summary>
        void Start()
        {
            InitComponents();
            StartIntroduction();
        }


        /// <summary>
        /// Handlers are attached only while the component is enabled, so a disabled controller
        /// ignores input, Area and Rubro events.
        /// </summary>
        void OnEnable() => SubscribeEvents();

        void OnDisable() => UnsubscribeEvents();
        #endregion

        #region Public Methods

        /// <summary>
        /// Method the InputManager calls to select an option
        /// </summary>
        public virtual void TriggerSelectOption(MoveDirection direction)
        {
            // While the game state is INTERACTING a move never changes the choice; it can only
            // skip a description that is playing.
            if (gameManager != null && gameManager.CurrentGameState == GameManager.GameState.INTERACTING)
            {

                // If player pushed button while describing, skip description and start interaction
                if (isDescribing && !isInteracting)
                {
                    debugLocalizedString.TableEntryReference = "SkipingEvent";
                    debugLocalizedString.Arguments = new LocalizedObject<string>[] {new LocalizedObject<string>(TAG)};

                    debugLocalizedString.LogString();

                    OnSkipEventFromOption?.Invoke(visitedAreas.Peek(), direction);
                }

                return;
            }

            try
            {
                var previousChoice = currentChoice;
                // SelectChoice derives the new index from the old one and the top area; if it
                // throws a UnityException, the assignment never happens, so the choice stays as it
                // was and nothing is announced.
                currentChoice = direction.SelectChoice(currentChoice, visitedAreas.Peek());

                if (Debug.isDebugBuild)
                {
                    print(string.Format("CurrentChoice changed from {0} to {1}", previousChoice, currentChoice));
                }
            }
            catch (UnityException e)
            {
                Debug.LogWarningFormat("Invalid player action! It was ignored.", nameof(MoveDirection), e);
                return;
            }

            // Tell player choice
            SelectOption();
        }

        /// <summary>
        /// Tells player choice
        /// </summary>
        public virtual void SelectOption()
        {
            OnChangeChoice?.Invoke(currentChoice, visitedAreas.Peek());

            // Blocking with false marks a description, so a move pressed during the announcement
            // raises OnSkipEventFromOption; UnblockPlayer, attached to
            // Area.OnChangeChoiceFinished, lifts the block.
            BlockPlayer(false);
        }

        /// <summary>
        /// Button presses during the INTERACTING state are skip requests. Outside it, a
        /// ConfirmButton confirms the current choice, a DirectionHintButton announces the facing
        /// direction, and any other button does nothing.
        /// </summary>
        public virtual void TriggerInteractWith(InteractButton button)
        {
            if (gameManager != null && gameManager.CurrentGameState == GameManager.GameState.INTERACTING)
            {
                if (isInteracting && !isDescribing)
                {
                    if (Debug.isDebugBuild)
                    {
                        // If player pushed button while interacting, skip interaction and start new description
                        debugLocalizedString.TableEntryReference = "SkipingEvent";
                        debugLocalizedString.Arguments = new LocalizedObject<string>[] {new LocalizedObject<string>(TAG)};
                        debugLocalizedString.LogString();
                    }

                    OnSkipEventFromInteraction?.Invoke(visitedAreas.Peek(), null);
                }
                else if (!isInteracting && isDescribing)
                {
                    // If player pushed button while describing, skip description and start confirmation
                    if (Debug.isDebugBuild)
                    {
                        debugLocalizedString.TableEntryReference = "SkipingEvent";
                        debugLocalizedString.Arguments = new LocalizedObject<string>[] {new LocalizedObject<string>(TAG)};
                        debugLocalizedString.LogString();
                    }
                    OnSkipEventFromInteraction?.Invoke(visitedAreas.Peek(), button);
                }

                return;
            }

            if (button is ConfirmButton)
            {
                OnConfirmInteraction(button as ConfirmButton);
            }
            else if (button is DirectionHintButton)
            {
                // Blocking as an interaction means that another button press during the hint
                // raises OnSkipEventFromInteraction with no button.
                BlockPlayer();

                // Rotation is rounded to the nearest quarter turn, so the index follows the order
                // of the orientations list. For example, a yaw of 179.9 gives 2, which is "back",
                // and a yaw of 359.9 wraps to 0, which is "front".
                var directionIndex = Mathf.RoundToInt(gameObject.transform.rotation.eulerAngles.y / 90f) % 4;
                // The hint uses the currentArea field, not the top of visitedAreas.
                OnDirectionHint?.Invoke(currentArea, directionIndex);
            }
        }

        public virtual void OnConfirmInteraction(ConfirmButton button)
        {
            // Raised before the choice is checked, so listeners receive it even when CheckChoice
            // throws and the confirmation is dropped.
            OnPlayerConfirmInteraction?.Invoke(currentArea);

            // Confirms action
            bool isCorrectChoice = false;

            try
            {
                isCorrectChoice = button.CheckChoice(currentChoice, visitedAreas.Peek());

                if (Debug.isDebugBuild)
                {
                    print(string.Format("Interacted with choice {0}", currentChoice));
                }
            }
            catch (UnityException e)
            {
                Debug.LogWarningFormat("Invalid player interaction! It was ignored.", nameof(MoveDirection), e);
                return;
            }

            // Input is blocked as an interaction before either path runs, so presses during the
            // turn or the interaction are treated as skips.
            BlockPlayer();

            // Start turning and rubro if we'll turn
            if (isCorrectChoice)
            {
                OnPlayerRotating?.Invoke();
                // Transition waits for the whole turn and only then calls InteractWith.
                StartCoroutine(Transition());
            }
            // Start interaction
            else
            {
                InteractWith();
            }
        }

        /// <summary>
        /// Calls Area tells user choice
        /// </summary>
        public virtual void InteractWith()
        {
            // Raises OnInteractWithChoice only when a GameManager exists and the game is not over.
            if (gameManager != null && !gameManager.IsGameOver)
            {
                OnInteractWithChoice?.Invoke(currentChoice, visitedAreas.Peek());
            }
        }

        /// <summary>
        /// Attached to Area.OnTimelineFinished. A destination with the same name as the top area
        /// means the player stays and the choice is announced again; otherwise the destination is
        /// pushed and stored in currentArea before OnChangeArea fires.
        /// </summary>
        public virtual void FinishedInteraction(Area destinationArea)
        {
            if(Debug.isDebugBuild)
            {
                print("Finished interaction, new area is: " + destinationArea.name);
            }

            if (destinationArea.name.Equals(visitedAreas.Peek().name))
            {
                SelectOption();
            }
            else
            {
                Area previousArea = visitedAreas.Peek();
                visitedAreas.Push(destinationArea);
                currentArea = destinationArea;

                OnChangeArea?.Invoke(previousArea, destinationArea, transform);
            }

            // Runs on both branches; the yaw, the x and z position packed as a Vector2, the choice
            // and the area are what StartIntroduction reads back through LoadGame.
            gameManager.SaveGame(transform.rotation.eulerAngles.y, new Vector2(transform.position.x, transform.position.z), currentChoice, currentArea);
        }

        /// <summary>
        /// Reads the pause state from gameManager.IsPaused. When paused, the area's ambience
        /// pauses, input is switched off and the pause menu is toggled; when resumed, the menu is
        /// toggled first and input is switched back on.
        /// </summary>
        public virtual void TogglePause(GameManager.GameState gameState, PauseGroupsAction actionType)
        {
            if (playerInput == null)
            {
                return;
            }

            IAudioRef ambienceAudio = null;

            // If we use ambience
            if (currentArea != null)
            {
                ambienceAudio = currentArea.AudioRef;
            }

            if (ambienceAudio != null)
            {
                ambienceAudio.TooglePause(gameManager.IsPaused);
            }

            if (gameManager.IsPaused)
            {
                playerInput.DeactivateInput();

                UIManager.Instance.TooglePauseMenu();
            }
            else
            {
                UIManager.Instance.TooglePauseMenu();

                playerInput.ActivateInput();
            }
        }

        /// <summary>
        /// Attached to Area.OnSkipFromOptionFinished; TriggerSelectOption acts on the direction
        /// only once the game state has left INTERACTING, and otherwise may raise another skip.
        /// </summary>
        public virtual void FinishedSkipFromOption(MoveDirection direction)
        {
            TriggerSelectOption(direction);
        }

        /// <summary>
        /// Attached to Area.OnSkipFromInteractionFinished; the button goes through
        /// TriggerInteractWith again, under the same state checks as a fresh press.
        /// </summary>
        public virtual void FinishedSkipFromInteraction(InteractButton button)
        {
            TriggerInteractWith(button);
        }

        #endregion

        #region Protected Methods

        protected IEnumerator Transition()
        {
            // Turn player
            yield return TurnPlayer();

            InteractWith();
        }

        /// <summary>
        /// Pausing is switched off for the whole turn and switched back on once the player faces
        /// the target.
        /// </summary>
        protected IEnumerator TurnPlayer()
        {
            // Makes Pause impossible to activate during rotation
            if (gameManager != null)
            {
                gameManager.IsPauseEnabled = false;
            }

            // Get orientation index from area orientations. Return -1 if oriention isn't from list
            var orientationIndex = visitedAreas.Peek().GetSelectedTransitionOrientation(currentChoice);
            if (Debug.isDebugBuild)
            {
                debugLocalizedString.TableEntryReference = "PlayerTurningTo";
                debugLocalizedString.Arguments = new LocalizedObject<string, int>[] {
                                                                                      new LocalizedObject<string, int>(TAG, orientationIndex)
                                                                                     };
                debugLocalizedString.LogString();
            }

            // Get current rotation angle of player
            var currentRotation = gameObject.transform.rotation.eulerAngles;

            // Gets rotation angle the player will end up (90 * index)
            var targetRotation = new Vector3(0, orientationIndex * 90, 0);

            // Initialize rotation progress
            float t = 0;

            // Store time when player starts moving
            var initialTime = Time.time;

            // The turn takes one second of scaled game time, because progress is measured with
            // Time.time.
            var duration = 1.0f;

            // On the last frame t can pass 1, and Vector3.Lerp clamps it, so the turn ends exactly
            // on the target. For example, with frames at 0.5 s and 1.02 s, t is 0.5 and then 1.02,
            // and the final angles equal targetRotation.
            while (t < 1.0f)
            {
                t = (Time.time - initialTime) / duration;

                gameObject.transform.eulerAngles = Vector3.Lerp(currentRotation, targetRotation, t);

                yield return null;
            }

            if (Debug.isDebugBuild)
            {
                debugLocalizedString.TableEntryReference = "PlayerTurnTime";
                debugLocalizedString.Arguments = new LocalizedObject<string, float>[] {
                                                                                      new LocalizedObject<string, float>(TAG, Time.time - initialTime)
                                                                                     };
                debugLocalizedString.LogString();
            }

            // Restore pause function
            if (gameManager != null)
            {
                gameManager.IsPauseEnabled = true;
            }
        }

        /// <summary>
        /// Unblocks player movement
        /// </summary>
        protected virtual void UnblockPlayer()
        {
            // Set game to play mode
            if (gameManager != null)
            {
                gameManager.UpdateGameState(false);
            }
            else
            {
                if (Debug.isDebugBuild)
                {
                    debugLocalizedString.TableEntryReference = "ManagerRequired";
                    debugLocalizedString.Clear();
                    debugLocalizedString.Arguments = new LocalizedObject<string, string, string, string>[] {
                                                                                                            new LocalizedObject<string, string, string, string>(TAG,
                                                                                                                                                                nameof(GameManager) + " instance",
                                                                                                                                                                "UpdateGameState",
                                                                                                                                                                "UnblockPlayer")
                                                                                                           };
                    debugLocalizedString.LogWarningString();
                }
            }

            isDescribing = isInteracting = false;

            if (Debug.isDebugBuild)
            {
                debugLocalizedString.TableEntryReference = "PlayerInputRestored";
                debugLocalizedString.Arguments = new LocalizedObject<string>[] {new LocalizedObject<string>(TAG) };
                debugLocalizedString.LogString();
            }
        }

        /// <summary>
        /// Blocks player movement
        /// </summary>
        /// <param name="isInteraction">If is not interaction, is describing.</param>
        protected virtual void BlockPlayer(bool isInteraction = true)
        {
            // Set game to idle time
            if (gameManager != null)
            {
                gameManager.UpdateGameState(true);
            }
            else
            {
                if (Debug.isDebugBuild)
                {
                    debugLocalizedString.TableEntryReference = "ManagerRequired";
                    debugLocalizedString.Clear();
                    debugLocalizedString.Arguments = new LocalizedObject<string, string, string, string>[] {
                                                                                                            new LocalizedObject<string, string, string, string>(TAG,
                                                                                                                                                                nameof(GameManager) + " instance",
                                                                                                                                                                "UpdateGameState",
                                                                                                                                                                "BlockPlayer")
                                                                                                           };
                    debugLocalizedString.LogWarningString();
                }
            }

            // true, the default, gives an interacting block (confirmations, hints, game start,
            // game over); false gives a describing block (choice announcements).
            isInteracting = isInteraction;
            isDescribing = !isInteraction;

            // Unlike the other debug messages, this one also needs a table reference on
            // debugLocalizedString.
            if (Debug.isDebugBuild && !string.IsNullOrEmpty(debugLocalizedString.TableReference))
            {
                debugLocalizedString.TableEntryReference = "PlayerInputBlocked";
                debugLocalizedString.Arguments = new LocalizedObject<string>[] {new LocalizedObject<string>(TAG) };
                debugLocalizedString.LogString();
            }
        }

        /// <summary>
        /// Resets the choice to -1 and rebuilds visitedAreas with one starting area, taken from the
        /// graph's initial node when InitGraph found one, otherwise from the inspector; with
        /// neither, the stack stays empty and StartIntroduction returns at once.
        /// </summary>
        protected virtual void InitComponents()
        {
            InitGraph();

            currentChoice = -1;

            visitedAreas = new Stack<Area>();

            // This local variable hides the field. A node from the graph takes priority over the
            // Area assigned in the inspector, and replaces it in the field.
            Area currentArea = this.currentArea;

            if (CurrentAreaNode != null)
            {
                this.currentArea = CurrentAreaNode.AreaObject;
                visitedAreas.Push(CurrentAreaNode.AreaObject);
            }
            else if (currentArea != null)
            {
                    visitedAreas.Push(currentArea);
            }

            if (inputManager != null)
            {
                // Each list replaces the InputManager's own only when it has items, so an empty
                // list leaves the manager's setting as it was.
                if (directionWays.Count > 0)
                {
                    inputManager.DirectionWays = directionWays;
                }

                if (moveDirections.Count > 0)
                {
                    inputManager.MoveDirections = moveDirections;
                }

                if(interactButtons.Count > 0)
                {
                    inputManager.InteractButtons = interactButtons;
                }
            }

            animator = GetComponent<Animator>();

            // Get player input reference
            if (playerInput == null)
            {
                // Kept if already set, otherwise taken from this object, where RequireComponent
                // ensures one exists.
                playerInput = GetComponent<PlayerInput>();
            }
        }

        /// <summary>
        /// Runs only with exactly one visited area. On a load, the saved area replaces the whole
        /// stack, and the saved yaw and the x and z position are applied with y set to 0 while the
        /// animator's controller is detached, which is reattached afterwards.
        /// </summary>
        protected virtual void StartIntroduction()
        {
            if (visitedAreas.Count != 1)
            {
                return;
            }

            if (gameManager.IsLoadGame)
            {
                double loadRotation;
                Vector2 loadPosition;

                // LoadGame writes currentChoice directly and can replace currentArea through ref.
                gameManager.LoadGame(out loadRotation, out loadPosition, out currentChoice, ref currentArea);
                visitedAreas.Clear();
                visitedAreas.Push(currentArea);

                var controller = animator.runtimeAnimatorController;
                animator.runtimeAnimatorController = null;
                transform.eulerAngles = Vector3.up * (float)loadRotation;
                transform.position = new Vector3(loadPosition.x, 0, loadPosition.y);
                animator.runtimeAnimatorController = controller;
            }

            // Receives either the loaded area or the starting one, and the player is then blocked
            // as an interaction.
            OnStartGame?.Invoke(currentArea);

            BlockPlayer();
        }

        /// <summary>
        /// Attached to Area.OnGameStarted. A null previous area in OnChangeArea marks the first
        /// entry, and with one area on the stack, First() is that area.
        /// </summary>
        protected virtual void VisitInitialArea()
        {
            if (visitedAreas.Count != 1)
            {
                return;
            }

            OnChangeArea?.Invoke(null, visitedAreas.First(), transform);
        }

        /// <summary>
        /// Sets first option on playerphone
        /// </summary>
        protected virtual void SelectFirstOption(int choice)
        {
            currentChoice = choice;
            SelectOption();
        }

        /// <summary>
        /// Attached to RubroBehaviour.OnGameOver.
        /// </summary>
        protected void GameOver()
        {
            if (gameManager != null)
            {
                gameManager.GameOver();
            }

            // Prevents player from pausing the game during the animation and rubro
            BlockPlayer();
        }

        /// <summary>
        /// Attached to RubroBehaviour.OnRubroGameOverFinished; raises OnEndGame with the top
        /// visited area.
        /// </summary>
        protected void EndGame()
        {
            if (Debug.isDebugBuild)
            {
                debugLocalizedString.TableEntryReference = "EndGame";
                debugLocalizedString.LogString();
            }
            OnEndGame?.Invoke(visitedAreas.Peek());
        }

        /// <summary>
        /// Attached to Area.OnGameEnded; input is switched off before the game over screen is
        /// shown.
        /// </summary>
        protected void FinishedGame()
        {
            playerInput.DeactivateInput();

            UIManager.Instance.ShowGameOver();
        }

        #endregion

        #region Subscribe Functions

        /// <summary>
        /// The Area and RubroBehaviour events are static, so every enabled controller receives
        /// them; the input and pause handlers are attached only when their managers exist at the
        /// moment of enabling.
        /// </summary>
        protected virtual void SubscribeEvents()
        {
            Area.OnChangeChoiceFinished += UnblockPlayer;
            Area.OnGameStarted += VisitInitialArea;
            Area.OnDescriptionFinished += SelectFirstOption;
            Area.OnTimelineFinished += FinishedInteraction;
            Area.OnSkipFromOptionFinished += FinishedSkipFromOption;
            Area.OnSkipFromInteractionFinished += FinishedSkipFromInteraction;
            Area.OnGameEnded += FinishedGame;

            RubroBehaviour.OnGameOver += GameOver;
            RubroBehaviour.OnRubroGameOverFinished += EndGame;

            if (inputManager != null)
            {
                inputManager.OnMoveDirection += TriggerSelectOption;
                inputManager.OnButtonPress += TriggerInteractWith;

                inputManager.OnConfirmAction += ConfirmAction;
                inputManager.OnSelectDirection += SelectDirection;
            }

            if (gameManager != null)
            {
                gameManager.OnPause += TogglePause;
            }
        }

        /// <summary>
        /// Must undo each subscription in SubscribeEvents, because the static events would
        /// otherwise keep calling a disabled controller.
        /// </summary>
        protected virtual void UnsubscribeEvents()
        {
            Area.OnChangeChoiceFinished -= UnblockPlayer;
            Area.OnGameStarted -= VisitInitialArea;
            Area.OnDescriptionFinished -= SelectFirstOption;
            Area.OnTimelineFinished -= FinishedInteraction;
            Area.OnSkipFromOptionFinished -= FinishedSkipFromOption;
            Area.OnSkipFromInteractionFinished -= FinishedSkipFromInteraction;
            Area.OnGameEnded -= FinishedGame;

            RubroBehaviour.OnGameOver -= GameOver;
            RubroBehaviour.OnRubroGameOverFinished -= EndGame;

            if (inputManager != null)
            {
                inputManager.OnMoveDirection -= TriggerSelectOption;
                inputManager.OnButtonPress -= TriggerInteractWith;

                inputManager.OnConfirmAction -= ConfirmAction;
                inputManager.OnSelectDirection -= SelectDirection;
            }

            if (gameManager != null)
            {
                gameManager.OnPause -= TogglePause;
            }
        }
        #endregion Subscribe Functions

        #region Environment relation methods
        
        /// <summary>
        /// A SceneGraphBehaviour on this object supplies the graph; an initial node that is null
        /// leaves CurrentAreaNode unchanged.
        /// </summary>
        protected virtual void InitGraph() 
        {
            if (TryGetComponent(out SceneGraphBehaviour graph))
            {
                graphAreas = graph.graph as NodeGraph;
            }

            if (graphAreas != null)
            {
                graphAreas.LookupReferences();
                var areaNode = (AreaNode)graphAreas.InitialNode;
                if (areaNode != null)
                {
                    CurrentAreaNode = areaNode;
                }
            }
        }

        /// <summary>
        /// Checks which destination was selected among the existing ports. Then validates if it was the back option
        /// </summary>
        public virtual void ConfirmAction()
        {
            // Attached to InputManager.OnConfirmAction; with nothing selected the destination is
            // null, which is not an AreaNode, so MoveTo ignores it.
            var destinationNode = SelectedDestination.destination;
            // A pending back destination, set when the latest choice was the way back, overrides the
            // selected one and is used only once, because it is cleared before the move.
            if (BackDestination.destination != null)
            {
                destinationNode = BackDestination.destination;
                BackDestination = default;
            }
            MoveTo(destinationNode);
        }

        public virtual void MoveTo(BaseNode destinationNode)
        {
            if (destinationNode is AreaNode areaNode)
            {
                if (areaNode.AreaObject != null)
                {
                    // CurrentAreaNode changes only in the transition's callback, so until the
                    // callback runs, direction queries still use the old node. The callback also
                    // clears the choice, so each node starts with nothing chosen. Nodes of other
                    // types, and areas without an Area object, are ignored.
                    areaNode.AreaObject.PlayTransition(_ => 
                    {
                        CurrentAreaNode = areaNode;
                        SelectedDestination = default;
                    });
                }
            }
        }

        public virtual void SelectDirection(SelectionDirection selectionDirection)
        {
            // Returning here keeps the previous selection and any pending back destination.
            if(CurrentAreaNode == null)
            {
                Debug.LogWarning("To inform orientations to the player, he should stay at least in an area");
                return;
            }

            // The result replaces SelectedDestination, and a pending way back is dropped until the
            // back port is played again, so ConfirmAction always uses the most recently informed
            // direction.
            BackDestination = default;
            SelectedDestination = selectionDirection.InformOrientation(CurrentAreaNode, this, orientations);
        }

        #endregion

    }
}
