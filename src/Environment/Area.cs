/*
 * Areas answer ListenController events by starting coroutines that play audio through an
 * IAudioRef, then raise Area's own static events once playback ends. A handler is added to a
 * ListenController event only while that event has no subscriber, so one area at a time handles
 * each event, and the handlers act on the area passed in rather than on themselves. Moving between
 * areas goes through ChangeArea, which sets terrain and then spawns Rubro, plays a description,
 * plays the escape, or picks a random interaction. The static activeRubro is shared by all areas,
 * and while it is set only transitions count as interactions.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Playables;
using AudioGame.Audio;
using AudioGame.Player;
using AudioGame.Managers;
using AudioGame.Environment.Buttons.ScriptableObjects;
using AudioGame.Environment.Directions.ScriptableObjects;
using AudioGame.UI;
using UnityPatterns.Singleton;

namespace AudioGame.Environment
{
    public class Area : MonoBehaviour
    {
        /// <summary>
        /// Kept as a UnityEngine.Object so Unity can serialize it; the AudioRef property casts it
        /// to IAudioRef and yields null when the assigned object does not implement it.
        /// </summary>
        [SerializeField, InterfaceType(typeof(IAudioRef))] protected UnityEngine.Object audioRef;
        [SerializeField] protected TerrainType terrainType;
        /// <summary>
        /// Awake creates the hint object only when this is true and both prefabs are assigned.
        /// </summary>
        [SerializeField] protected bool canSpawnRubro;
        [SerializeField] protected GameObject rubroPrefab;
        [SerializeField] protected GameObject rubroHintPrefab;

        /// <summary>
        /// When set, a finished timeline or a skipped interaction loads the credits scene instead
        /// of raising the finish event.
        /// </summary>
        [SerializeField] protected bool isFinalArea;

        [SerializeField] protected OpenSceneItem creditsScene;
        protected PlayableDirector playableDirector;

        /// <summary>
        /// Awake clears this and SpawnRubro sets it on the destination, so an area spawns Rubro at
        /// most once unless reset through AlreadySpawnedRubro.
        /// </summary>
        private bool hasSpawnedRubro = false;
        /// <summary>
        /// Shared by every area; a non-null value means a chase is on. SpawnRubro sets it, and
        /// ResetRubro only drops the reference without destroying the object.
        /// </summary>
        private static GameObject activeRubro;
        /// <summary>
        /// Hint instance parented to this area; hidden once Rubro spawns here.
        /// </summary>
        private GameObject rubroHint;

        // Events
        public static Action OnGameStarted;
        /// <summary>
        /// Raised with the area returned by PlayTimeline, or with the current area when that is
        /// null.
        /// </summary>
        public static Action<Area> OnTimelineFinished;
        public static Action OnChangeChoiceFinished;
        /// <summary>
        /// Carries an interaction index: 0 after a description or the Rubro intro, and a random
        /// index when ChangeArea picks one.
        /// </summary>
        public static Action<int> OnDescriptionFinished;
        /// <summary>
        /// Asked only while a chase is on; with no subscriber ChangeArea assumes ACTIVE.
        /// </summary>
        public static Func<Area, Transform, RubroState> RubroStateAfterPlayerMovement;
        public static Action<string> OnSpawnRubro;
        public static Action OnPauseRubro;
        public static Action OnGameEnded;
        public static Action<MoveDirection> OnSkipFromOptionFinished;
        public static Action<InteractButton> OnSkipFromInteractionFinished;

        // Properties
        public IAudioRef AudioRef {
            get { return audioRef as IAudioRef; }
            set { audioRef = value as UnityEngine.Object; }
        }

        /// <summary>
        /// Uses Unity's overloaded null check, so a destroyed Rubro object also reads as no chase.
        /// </summary>
        protected static bool HasRubroChasing => activeRubro != null;
        public bool CanSpawnRubro => canSpawnRubro;
        public bool AlreadySpawnedRubro {
            get => hasSpawnedRubro;
            set => hasSpawnedRubro = value;
        }

        // Lifecycle methods
        private void Awake() {                       
            // Falls back to the first active IAudioRef on this object or its children when none is
            // assigned.
            if(AudioRef == null) {
                AudioRef = GetComponentInChildren<IAudioRef>(false);
            }
            
            if(playableDirector == null) {
                playableDirector = GetComponent<PlayableDirector>();
            } 

            hasSpawnedRubro = false;

            // A missing prefab returns early and leaves rubroHint null, which SpawnRubro and
            // UpdateRubroHint both check for.
            if (canSpawnRubro) {
                if (rubroPrefab == null) {
                    Debug.LogWarning("[Area] Rubro Prefab missing for " + name);
                    return;
                }

                if (rubroHintPrefab == null) {
                    Debug.LogWarning("[Area] Rubro Hint Prefab is missing for " + name);
                    return;
                }

                // The hint goes at the first direct child named exactly Ground, or at the world
                // origin if there is none.
                Vector3 spawnPos = Vector3.zero;
                for (int i = 0; i < transform.childCount; i++) {
                    if ("Ground".Equals(transform.GetChild(i).name)) {
                        spawnPos = transform.GetChild(i).position;
                        break;
                    }
                }

                rubroHint = Instantiate(rubroHintPrefab,
                    spawnPos,
                    transform.rotation, transform);
            }
        }

        /// <summary>
        /// With several areas enabled, the first one to enable becomes the handler for each event
        /// and receives the target area as an argument.
        /// </summary>
        private void OnEnable() {
            if (ListenController.OnChangeArea == null) {
                ListenController.OnChangeArea += ChangeArea;
            }
            if (ListenController.OnChangeChoice == null) {
                ListenController.OnChangeChoice += ChangeChoice;
            }
            if(ListenController.OnInteractWithChoice == null) {
                ListenController.OnInteractWithChoice += InteractWithChoice;
            }

            if(ListenController.OnStartGame == null) {
                ListenController.OnStartGame += StartGame;
            }
            if(ListenController.OnEndGame == null) {
                ListenController.OnEndGame += EndGame;
            }
            if(ListenController.OnSkipEventFromOption == null) {
                ListenController.OnSkipEventFromOption += SkipFromOption;
            }

            if(ListenController.OnSkipEventFromInteraction == null) {
                ListenController.OnSkipEventFromInteraction += SkipFromInteraction;
            }

            if(ListenController.OnDirectionHint == null) {
                ListenController.OnDirectionHint += HintDirection;

            }

            if(ListenController.OnPlayerConfirmInteraction == null) {
                ListenController.OnPlayerConfirmInteraction += ConfirmationSound;
            }

            // OnDisable clears the director, so a re-enabled area finds it again.
            if(playableDirector == null) {
                playableDirector = GetComponent<PlayableDirector>();
            }
        }
        
        /// <summary>
        /// Removing a handler this instance never added leaves the event unchanged; once the
        /// handling area is disabled the event can become empty, and the next area to enable takes
        /// it over.
        /// </summary>
        void OnDisable() {
            ListenController.OnChangeArea -= ChangeArea;
            ListenController.OnChangeChoice -= ChangeChoice;
            ListenController.OnInteractWithChoice -= InteractWithChoice;
            ListenController.OnStartGame -= StartGame;
            ListenController.OnEndGame -= EndGame;
            ListenController.OnSkipEventFromOption -= SkipFromOption;
            ListenController.OnSkipEventFromInteraction -= SkipFromInteraction;
            ListenController.OnDirectionHint -= HintDirection;
            ListenController.OnPlayerConfirmInteraction -= ConfirmationSound;

            // Awake does not run again on re-enable, so OnEnable looks the director up again.
            playableDirector = null;
        }

        // INTERFACE METHODS
        public int ExploreInteractionCount() {
            return AudioRef.TypeCount(InteractableElementType.ITEM);
        }

        public int TalkInteractionCount() {            
            return AudioRef.TypeCount(InteractableElementType.NPC);
        }

        public int MovementInteractionCount() {
            return AudioRef.TypeCount(InteractableElementType.TRANSITION);
        }

        public bool IsMovementInteraction(int choice) {
            return AudioRef.IsMovementInteraction(choice);
        }

        public int GetActiveInteractionCount() {
            var moveCount = MovementInteractionCount();
            var talkCount = TalkInteractionCount();
            var exploreCount = ExploreInteractionCount();

            // During a chase only transitions count: with 2 transitions, 1 NPC and 3 items this
            // gives 6 normally and 2 while chased.
            return  HasRubroChasing ? moveCount : moveCount + talkCount + exploreCount;
        }

        public bool IsRubroChasing() {
            return HasRubroChasing;
        }

        // Listeners
        public virtual void ChangeChoice(int choice, Area area) {
            StartCoroutine(PlaySingle(area, choice));
        }

        public virtual void InteractWithChoice(int choice, Area area) {
            StartCoroutine(PlayTimeline(area, choice));
        }

        private void StartGame(Area area) {
            StartCoroutine(PlayIntro(area));
        }

        private void EndGame(Area area) {
            StartCoroutine(PlayDefeat(area));
        }

        private void ResetRubro() {
            activeRubro = null;
        }

        private void SkipFromOption(Area area, MoveDirection direction) {
            StartCoroutine(SkipEventFromOption(area, direction));
        }

        private void SkipFromInteraction(Area area, InteractButton button) {
            StartCoroutine(SkipEventFromInteraction(area, button));
        }

        private void HintDirection(Area area, int playerRotation) {
            StartCoroutine(PlayDirectionHint(area, playerRotation));
        }

        private void ConfirmationSound(Area area) {
            StartCoroutine(PlayConfirmationSound(area));
        }

        // Virtual methods
        public virtual void ChangeArea(Area sourceArea, Area destinationArea, Transform playerTransform) {
            // Stays INACTIVE unless a chase is on, so the escape and game-over outcomes only apply
            // during a chase.
            RubroState rubroState = RubroState.INACTIVE;

            // Set the terrain type of the current area. This is used for audio effects calculations.
            destinationArea.AudioRef?.SetTerrainType(destinationArea.terrainType);            
            destinationArea.AudioRef?.CheckInteractionCondition();

            if (HasRubroChasing) {
                // The null-conditional call makes the result nullable; with no subscriber the
                // chase is treated as ACTIVE.
                rubroState = RubroStateAfterPlayerMovement?.Invoke(destinationArea, playerTransform) ?? RubroState.ACTIVE;
            }
                
            // Branches run in order: spawn on the first entry to a spawning area with no chase,
            // else a description when not chased, else the escape, else any state but GAMEOVER
            // picks an interaction; GAMEOVER raises nothing here.
            if (destinationArea.canSpawnRubro && !destinationArea.hasSpawnedRubro && !HasRubroChasing) {
                SpawnRubro(sourceArea, destinationArea, playerTransform.rotation.eulerAngles);
            }

            else if (!HasRubroChasing && (destinationArea.AudioRef?.ContainsType(InteractableElementType.DESCRIPTION) ?? false)) {                
                    StartCoroutine(PlayDescription(destinationArea));
            }
            else if (RubroState.ESCAPE.Equals(rubroState)) {
                // Clearing the shared reference ends the chase for every area before the escape
                // audio and description play.
                ResetRubro();
                StartCoroutine(PlayRubroEscaped(destinationArea));
            }
            else if (!RubroState.GAMEOVER.Equals(rubroState)) {
                // Hides the path behind the player before an interaction is chosen.
                DisableBackMovement(destinationArea, playerTransform);

                // Automatically pick an interaction point.
                var maxActiveInteract = destinationArea.GetActiveInteractionCount();
                // The upper bound is exclusive: a count of 3 yields 0, 1 or 2, and a count of 0
                // yields 0.
                var index = UnityEngine.Random.Range(0, maxActiveInteract);

                OnDescriptionFinished?.Invoke(index); 
            }
        }

        private void DisableBackMovement(Area area, Transform playerTransform) {
            // Rubro should not be able to come back
            Vector3 rotation = playerTransform.rotation.eulerAngles + Vector3.up * 180f;
            var oppositeDirection = GetDirectionFromRotation(rotation.y);

            foreach(var director in area.GetComponentsInChildren<PlayableDirector>()) {
                // Substring match: every director on the area or its children whose name contains
                // the word is deactivated.
                if (director.name.Contains(oppositeDirection)) {
                    director.gameObject.SetActive(false);
                }
            }
        }

        private string GetDirectionFromRotation(float rawRotation) {
            // Quarter-turn index from the yaw; RoundToInt rounds halves to even, so 45 gives 0
            // (Front) and 135 gives 2 (Back), and the last modulo turns the 4 from 359 into 0
            // (Front).
            var rotation = Mathf.RoundToInt((rawRotation % 360f) / 90f) % 4;
            string direction;

            switch (rotation) {
                case 0:
                    direction = "Front";
                    break;
                case 1:
                    direction = "Right";
                    break;
                case 2:
                    direction = "Back";
                    break;
                default:
                    direction = "Left";
                    break;
            }

            return direction;
        }

        private void SpawnRubro(Area sourceArea, Area destinationArea, Vector3 playerRotation) {
            if(destinationArea.rubroHint != null) {
                destinationArea.rubroHint.SetActive(false);
            }

            Vector3 rotation = playerRotation + Vector3.up * 180f;
            Vector3 spawnPoint = destinationArea.gameObject.transform.position;
            var playerDirection = GetDirectionFromRotation(playerRotation.y);
            var oppositeDirection = GetDirectionFromRotation(rotation.y);

            var playableDirectors = destinationArea.GetComponentsInChildren<PlayableDirector>();
            foreach (var director in playableDirectors) {
                // A director on the area's own object (its arrival) is left alone.
                if (director.gameObject == destinationArea.gameObject) {
                    continue;
                }

                // Only child directors whose names contain the direction behind the player stay
                // active; every other child director is deactivated.
                var monsterEnabled = director.name.Contains(oppositeDirection);
                director.gameObject.SetActive(monsterEnabled);
            }

            // Without a source area, the offset is searched in the destination's directors from
            // the loop above.
            if (sourceArea != null) {
                playableDirectors = sourceArea.GetComponentsInChildren<PlayableDirector>();
            }

            foreach (var director in playableDirectors) {
                if (director.name.Contains(playerDirection)) {
                    // Only the first match is used: a destination at (10,0,0) plus a Front
                    // director at local (0,0,5) gives (10,0,5).
                    spawnPoint += director.transform.localPosition;
                    break;
                }
            }

            // Only logs; Rubro still spawns at the origin when the sum is exactly zero.
            if (spawnPoint.Equals(Vector3.zero)) {
                Debug.LogError("[Rubro] Rubro initial position not set. Defaulting to (0,0,0)");
            }

            // Rotated 180 degrees in yaw from the player.
            activeRubro = UnityEngine.Object.Instantiate(destinationArea.rubroPrefab, spawnPoint, Quaternion.Euler(rotation));
            // Set on the destination so a later entry there no longer spawns Rubro.
            destinationArea.hasSpawnedRubro = true;

            StartCoroutine(PlayRubroIntro(destinationArea));
        }

        public virtual int GetSelectedTransitionOrientation(int choice) {
            var orientation = AudioRef.GetTransitionOrientation(choice);

            // A null orientation means the choice is not a transition; the method then logs and
            // returns 0.
            if(orientation != null) {
                return orientation.Value;
            }

            Debug.LogError($"Chosed event {choice} at {transform.parent.name} is not a Transition event but is marked as one");
            Debug.LogWarningFormat("Invalid decision to get Trasition Orientation. Returning the default Value (0) instead.");

            return 0;
        }

        public void UpdateRubroHint() {
            // Lets a flag set through AlreadySpawnedRubro hide the hint without going through
            // SpawnRubro.
            if (AlreadySpawnedRubro && rubroHint != null) {
                rubroHint.SetActive(false);
            }
        }

        // Coroutines
        protected virtual IEnumerator PlayDescription(Area area) {
            // Like the coroutines below, this starts audio on the given area, polls IsPlaying each
            // frame through WaitWhile, then raises its event.
            area.AudioRef?.Play(InteractableElementType.DESCRIPTION);
            yield return new WaitWhile(() => area.AudioRef.IsPlaying);
            OnDescriptionFinished?.Invoke(0);
        }

        protected IEnumerator PlaySingle(Area area, int choice) {
            // During a chase with no active interactions nothing plays, yet OnChangeChoiceFinished
            // is still raised.
            if(!HasRubroChasing || area.GetActiveInteractionCount() > 0) {
                area.AudioRef?.Play(choice);
            }
            yield return new WaitWhile(() => area.AudioRef.IsPlaying);
            OnChangeChoiceFinished?.Invoke();
        }

        protected IEnumerator PlayDefeat(Area area) {
            area.AudioRef?.PlayDefeat();
            yield return new WaitWhile(() => area.AudioRef.IsPlaying);
            OnGameEnded?.Invoke();
        }

        protected IEnumerator PlayIntro(Area area) {
            // Plays nothing itself; it only waits for audio already playing on the area.
            yield return new WaitWhile(() => area.AudioRef.IsPlaying);
            OnGameStarted?.Invoke();
        }

        protected IEnumerator PlayTimeline(Area area, int choice) {
            Area newArea = null;
            
            if (!HasRubroChasing || area.GetActiveInteractionCount() > 0) {
                // PlayTimeline may return another area to continue in; null keeps the current one.
                newArea = area.AudioRef?.PlayTimeline(choice);
            }

            // Unlike the plain waits, this one also holds while the audio is paused.
            yield return new WaitWhile(() => area.AudioRef.IsPlaying || area.AudioRef.IsPaused);

            if(area.isFinalArea) {
                // The final area hands off to the credits scene and skips OnTimelineFinished.
                Singleton<SceneLoaderManager>.Instance.Load(area.creditsScene.sceneReference.ScenePath);

                yield break;
            }
            OnTimelineFinished?.Invoke(newArea != null ? newArea : area);
        }

        IEnumerator PlayRubroIntro(Area area) {
            area.AudioRef?.PlayRubroIntro();

            yield return new WaitWhile(() => area.AudioRef.IsPlaying || area.AudioRef.IsPaused);
            OnSpawnRubro?.Invoke(area.name);
            // A fixed three-second gap separates OnSpawnRubro from the index-0 description event.
            yield return new WaitForSeconds(3);
            OnDescriptionFinished?.Invoke(0);
        }

        IEnumerator PlayRubroEscaped(Area area) {            
            area.AudioRef?.PlayRubroEscaped();

            yield return new WaitWhile(() => area.AudioRef.IsPlaying);
            // Yielding the nested coroutine runs the description after the escape audio and ends
            // with OnDescriptionFinished(0).
            yield return PlayDescription(area);
        }

        IEnumerator PlayDirectionHint(Area area, int orientation) {
            area.AudioRef?.PlayDirectionHint(orientation);

            yield return new WaitWhile(() => area.AudioRef.IsPlaying);
            OnChangeChoiceFinished?.Invoke();
        }

        IEnumerator PlayConfirmationSound(Area area) {
            area.AudioRef?.PlayConfirmationSound();

            yield return new WaitWhile(()=> area.AudioRef.IsPlaying);
        }

        IEnumerator SkipEventFromOption(Area area, MoveDirection direction) {
            area.AudioRef?.SkipEvent();

            yield return new WaitWhile(() => area.AudioRef.IsPlaying);
            // The direction passed in is handed on unchanged once the skip has finished playing.
            OnSkipFromOptionFinished?.Invoke(direction);
        }

        IEnumerator SkipEventFromInteraction(Area area, InteractButton button) {
            area.AudioRef?.SkipEvent();

            yield return new WaitWhile(() => area.AudioRef.IsPlaying);
            if (area.isFinalArea) {
                // The final area loads the credits and never raises OnSkipFromInteractionFinished.
                Singleton<SceneLoaderManager>.Instance.Load(area.creditsScene.sceneReference.ScenePath);

                yield break;
            }
            else if(button == null) {
                yield break;
            }

            OnSkipFromInteractionFinished?.Invoke(button);
        }

        /// <summary>
        /// Uses this area's own director, not a passed area; with no director nothing plays and
        /// onFinish is never called.
        /// </summary>
        public virtual void PlayTransition(Action<PlayableDirector> onFinish = null) {
            if(playableDirector != null) {
                playableDirector.Play();
                // Each handler removes itself on the stop it handles, so a later call does not run
                // earlier callbacks again.
                Action<PlayableDirector> handler = null;
                handler = (PlayableDirector director) => {
                    if (director.state != PlayState.Playing) {
                        director.stopped -= handler;
                        onFinish?.Invoke(director);
                    }
                };
                playableDirector.stopped += handler;
            }
        }

        protected void DoEnter(Area destinationArea, Area nextArea = null) {
            // Starts both sounds at once without waiting; nextArea is optional and skipped when
            // null.
            destinationArea.AudioRef?.Play(InteractableElementType.DESCRIPTION);
            nextArea?.AudioRef?.Play(InteractableElementType.ITEM);
        }
    }
}
