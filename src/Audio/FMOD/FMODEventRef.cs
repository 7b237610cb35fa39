/*
 * Plays a scene object's FMOD audio and transition cutscenes, chosen either by category or by a
 * menu index. Awake looks up the StudioListener on the main camera and resets global parameters.
 * Each play method then requires that listener, replaces currentAudio with a new or borrowed
 * instance and usually hands it to StartAudio. Index-based calls go through GetInteraction, which
 * filters and sorts interactionElements, so Play, PlayTimeline, IsMovementInteraction and
 * GetTransitionOrientation agree on what an index means. currentAudio and currentInteraction are
 * the shared state read by IsPlaying, IsPaused, TooglePause and SkipEvent.
 */
using FMOD.Studio;
using FMODUnity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;

namespace AudioGame.Audio.FMOD
{
    [DisallowMultipleComponent]
    public class FMODEventRef : MonoBehaviour, IAudioRef
    {
        /// <summary>
        /// When false, Play(InteractableElementType) returns early on development builds; set it to
        /// hear those sounds there.
        /// </summary>
        [SerializeField]
        [Tooltip("Force play description areas audio. This is great for testing in Unity Editor")]
        protected bool forcePlayDescription;

        [Header("Audio References")]
        [SerializeReference] protected GenericFMODData genericFMODData;
        /// <summary>
        /// List order decides which entry Find and FirstOrDefault pick for a category, while
        /// index-based choices use the sorted order from GetInteraction.
        /// </summary>
        [SerializeField] protected List<FMODEvent> interactionElements;

        /// <summary>
        /// The most recently started instance. Each new play call replaces it without stopping it,
        /// so pause, skip and IsPlaying act on the latest sound only.
        /// </summary>
        protected EventInstance currentAudio;
        /// <summary>
        /// Set by PlayTimeline and cleared by ResumeFromTimeline when the director stops; while it
        /// is set, it decides IsPaused.
        /// </summary>
        protected PlayableDirector currentInteraction; //atributo para o efeito de transicao
        /// <summary>
        /// Assigned from the main camera in InitComponents. Validate checks that it exists, and
        /// StartAudio places every sound at its position.
        /// </summary>
        protected StudioListener audioListener;

        /// <summary>
        /// Fixed once in Awake; the play methods log a warning and do nothing while it is false.
        /// </summary>
        public bool IsValid { get; private set; }
        public PlayableDirector CurrentInteraction { get { return currentInteraction; } }
        /// <summary>
        /// True when any of three signals holds: the instance has not reached STOPPED, the event's
        /// local 'Interacting' parameter is exactly 1, or a transition director is playing.
        /// </summary>
        public bool IsPlaying {
            get {
                PLAYBACK_STATE playbackState;
                currentAudio.getPlaybackState(out playbackState);
                bool isAudioPlaying = !playbackState.Equals(PLAYBACK_STATE.STOPPED);
                float isMoving;
                currentAudio.getParameterByName("Interacting", out isMoving);
                bool isMovingParam = isMoving == 1f;
                //Parâmetro "Interacting"; 1 == True, 0 == False

                bool isPlayerMoving = currentInteraction != null && PlayState.Playing.Equals(currentInteraction.state);
                //Estado da transicion; playing == a fazer transicao

                return isAudioPlaying || isPlayerMoving || isMovingParam;
            }
        }
        /// <summary>
        /// When a cutscene is set, its Paused state is returned and the audio instance is not
        /// consulted.
        /// </summary>
        public bool IsPaused
        {
            get
            {
                if (currentInteraction != null)
                {
                    return currentInteraction.state == PlayState.Paused;
                }

                currentAudio.getPaused(out bool paused);
                return paused;
            }
        }

        #region [Unity lifecycle events]
        /// <summary>
        /// Validate must run after InitComponents because it reads the listener that InitComponents
        /// assigns.
        /// </summary>
        void Awake()
        {
            InitComponents();
            IsValid = Validate();
        }

        /// <summary>
        /// Runs in the editor when inspector values change, and keeps each entry's data type
        /// matched to its category.
        /// </summary>
        void OnValidate()
        {
            RefreshUI();
        }

        protected virtual void InitComponents()
        {
            // Requires a camera tagged MainCamera; without one, Camera.main is null and the
            // component lookup throws.
            Camera camera = Camera.main;
            this.audioListener = camera.GetComponent<StudioListener>();

            ResetGlobalFMODParameters();
        }
        #endregion

        public bool Validate()
        {
            return audioListener != null;
        }

        /// <summary>
        /// Looks at the first entry of the type without creating an instance, so currentAudio is
        /// left alone.
        /// </summary>
        public bool ContainsType(InteractableElementType interactionType)
        {
            // Only the first entry of the category is considered; later entries that have an event
            // set do not count.
            FMODEvent action = GetInteractables(interactionType).FirstOrDefault();
            return action != null && !action.EventData.GetOptionEvent().IsNull;
        }

        public int TypeCount(InteractableElementType interactionType)
        {
            // Counts only entries whose data reports itself active; for example, an item whose
            // emitter GameObject is disabled is left out.
            return interactionElements.Count(interaction => interaction.EventType.Equals(interactionType) && interaction.EventData.IsActiveInteraction());
        }

        public void Play(InteractableElementType interactionType)
        {
            if (!IsValid)
            {
                Debug.LogWarning("FMOD Event could not be played. Do you have an 'FMOD Listener' component attached to the 'MainCamera'?");
                return;
            }

            // Development builds skip these sounds unless forcePlayDescription is set; release
            // builds always continue.
            if (!forcePlayDescription && Debug.isDebugBuild)
            {
                Debug.LogWarning("Area description is skipped on Editor/Debug builds.");
                return;
            }

            // Takes the first matching entry's option event as a new instance. When the list is
            // empty or nothing matches, the result is a default, unassigned handle.
            currentAudio = GetInteractableAudio(interactionType);
            StartAudio();
        }

        public void PlayRubroIntro()
        {
            // The debug skip is checked before validity, so a skipped intro logs no listener
            // warning.
            if(Debug.isDebugBuild && genericFMODData.skipRubroIntro) 
            { 
                return; 
            }

            if (!IsValid)
            {
                Debug.LogWarning("FMOD Event could not be played. Do you have an 'FMOD Listener' component attached to the 'MainCamera'?");
                return;
            }

            // Creates a fresh instance from the shared generic data, not from interactionElements.
            currentAudio = RuntimeManager.CreateInstance(genericFMODData.RubroIntro);
            StartAudio();
        }

        public void PlayRubro()
        {
            if (!IsValid)
            {
                Debug.LogWarning("FMOD Event could not be played. Do you have an 'FMOD Listener' component attached to the 'MainCamera'?");
                return;
            }

            // Requires at least one NPC entry, since its data is read without a null check; only
            // the first one is used.
            FMODEvent evt = GetInteractables(InteractableElementType.NPC).FirstOrDefault();
            if (evt.EventData.GetEventObject() != null)
            {
                // The emitter plays its own instance, so StartAudio is bypassed. Adopting that
                // instance as currentAudio lets pause, skip and IsPlaying follow it.
                evt.EventData.GetEventObject().Play();
                currentAudio = evt.EventData.GetEventObject().EventInstance;
                return;
            }
            
            // Without an emitter nothing plays and currentAudio keeps its previous instance; the
            // error is logged only on development builds.
            if(Debug.isDebugBuild)Debug.LogError("[FMOD] RecurrentEvent not set.");
        }

        public void PlayRubroEscaped()
        {
            if (!IsValid)
            {
                Debug.LogWarning("FMOD Event could not be played. Do you have an 'FMOD Listener' component attached to the 'MainCamera'?");
                return;
            }


            // Like the other generic cues, this creates a new instance from genericFMODData on
            // every call and drops the previous reference without stopping it.
            currentAudio = RuntimeManager.CreateInstance(genericFMODData.RubroEscape);
            StartAudio();
        }
        public void PlayDefeat()
        {
            if (!IsValid)
            {
                Debug.LogWarning("FMOD Event could not be played. Do you have an 'FMOD Listener' component attached to the 'MainCamera'?");
                return;
            }


            currentAudio = RuntimeManager.CreateInstance(genericFMODData.PlayerDefeated);
            StartAudio();
        }

        public void PlayConfirmationSound()
        {
            if (!IsValid)
            {
                Debug.LogWarning("FMOD Event could not be played. Do you have an 'FMOD Listener' component attached to the 'MainCamera'?");
                return;
            }

            currentAudio = RuntimeManager.CreateInstance(genericFMODData.ConfirmationSound);
            StartAudio();
        }

        public void TooglePause(bool paused = true)
        {
            // An unset handle, or one FMOD has already destroyed, is skipped, so pausing works
            // before any sound has played.
            if (currentAudio.isValid())
            {
                currentAudio.setPaused(paused);
            }

            // The cutscene is paused or resumed together with the audio, so the two stay in step.
            if (currentInteraction != null)
            {
                // Toogle Pause transition cutscene
                if (paused)
                {
                    currentInteraction.Pause();
                }
                else
                {
                    currentInteraction.Resume();
                }
            }
        }

        private void ResetGlobalFMODParameters()
        {
            // Objects whose parent carries RubroBehaviour leave global parameters untouched.
            // transform.parent must exist for this check.
            if(transform.parent.GetComponent<RubroBehaviour>() != null) { 
                return;
            }

            // Every global parameter except gameOver and start_game goes back to its default
            // value.
            RuntimeManager.StudioSystem.getParameterDescriptionList(out PARAMETER_DESCRIPTION[] globalParameters);
            foreach (var param in globalParameters)
            {
                if (!"gameOver".Equals(param.name) && !"start_game".Equals(param.name))
                {
                    RuntimeManager.StudioSystem.setParameterByID(param.id, param.defaultvalue);
                }
            }

            // gameOver is set to 1 rather than reset to its default.
            RuntimeManager.StudioSystem.setParameterByName("gameOver", 1);
        }

        private void StartAudio()
        {
            // Places the event at the listener's current position. The event is not attached, so
            // it stays there if the camera moves.
            currentAudio.set3DAttributes(RuntimeUtils.To3DAttributes(this.audioListener.gameObject.transform.position));
            // The shared static callback is registered for every callback type, so VOCallback
            // creates and releases the sounds for programmer instruments inside the event.
            currentAudio.setCallback(FMODIdleBehavior.VOCallbackHandle, EVENT_CALLBACK_TYPE.ALL);
            currentAudio.start();
            // Releasing right after start lets FMOD destroy the instance once it stops. The handle
            // stays usable until then, which IsPlaying and TooglePause rely on.
            currentAudio.release();
        }

        public void PlayDirectionHint(int playerRotation)
        {
            if (!IsValid)
            {
                Debug.LogWarning("FMOD Event could not be played. Do you have an 'FMOD Listener' component attached to the 'MainCamera'?");
                return;
            }

            currentAudio = RuntimeManager.CreateInstance(genericFMODData.OrientationTag);
            // The rotation value is passed unchanged as the event's local 'player_direction'
            // parameter.
            currentAudio.setParameterByName("player_direction", playerRotation);
            StartAudio();
        }

        public void SkipEvent()
        {
            // Acts only on the most recent instance, and only has an effect if that event defines
            // a 'skip' parameter.
            currentAudio.setParameterByName("skip", 1f);
        }

        public void Play(int choice)
        {
            if (!IsValid)
            {
                Debug.LogWarning("FMOD Event could not be played. Do you have an 'FMOD Listener' component attached to the 'MainCamera'?");
                return;
            }

            // The index is resolved through the filtered, sorted list from GetInteraction.
            FMODEvent selection = GetInteraction(choice);
            var referenceEventObject = selection.EventData.GetEventObject();
            // Acessi o Option Event Reference for Interactions whether it's an object being animated or not
            currentAudio = RuntimeManager.CreateInstance(selection.EventData.GetOptionEvent());
            // A missing option event gives an invalid instance. The interaction is skipped only
            // when there is also no emitter to fall back on.
            if (!currentAudio.isValid() && referenceEventObject == null)
            {
                Debug.LogWarning($"{choice}: No Audio element associated with this interaction, so it is ignored.");
                return;
            }

            if (!currentAudio.isValid())
            {
                // Falls back to the emitter's own instance, which becomes currentAudio and goes
                // through StartAudio like a newly created one.
                currentAudio = referenceEventObject!.EventInstance;
            }

            if (selection.EventType.Equals(InteractableElementType.TRANSITION))
            {
                // Transitions pass their orientation index, for example 2, as the event's
                // 'global_direction' parameter.
                currentAudio.setParameterByName("global_direction", selection.EventData.GetTransitionOrientation());
            }
            else if (selection.EventType.Equals(InteractableElementType.DESCRIPTION))
            {
                currentAudio.setParameterByName("arrived", 1f);
            }

            StartAudio();
        }

        //Chamado em Confirmation, caso a opcao escolhida seja um movimento
        //Retorna Area alvo ou null se não for transicao
        public Environment.Area PlayTimeline(int choice)
        {
            // Uses the same index order as Play(int), so the cutscene belongs to the option whose
            // audio was played.
            FMODEvent selection = GetInteraction(choice);

            //se tiver efeito de transicao, fazenos accao paralela ao som da FMOD que ja acontece
            if (selection.EventData.GetTransitionInteraction() != null)
            {
                //Fazer Play da timeline que temos no Inspector
                currentInteraction = selection.EventData.GetTransitionInteraction();

                //Preparar para Pause e Unpause, caso seja preciso
                currentInteraction.stopped += ResumeFromTimeline;

                //inicia transicao da cutscene
                currentInteraction.Play();

                //devolve area alvo
                return selection.EventData.GetTransitionDestination();
            }
            else //se nao tiver efeito de transição, incluindo escadas, fazer o comportamento anterior
            {
                //2 formas de reproducao de audio:
                var referenceEventObject = selection.EventData.GetEventObject();
                // Only entries without a director reach this branch, and they need an emitter
                // because its reference is read directly. The emitter's own event reference is
                // preferred; the entry's option event is the fallback when that reference is null.
                var optionEventRef = referenceEventObject.EventReference;
                var eventRef = optionEventRef.IsNull ? selection.EventData.GetOptionEvent() : optionEventRef;

                //ou via FMODEventEmitter
                bool validInstance = referenceEventObject.EventInstance.isValid();
                // An instance the emitter already holds is reused; otherwise a new one is created
                // from the chosen reference.
                currentAudio = validInstance ? referenceEventObject.EventInstance : RuntimeManager.CreateInstance(eventRef);

                //Ignorar efeito de transição e limitar a reproduzir description antiga
                Debug.LogWarningFormat("No PlayableDirector available. Ignoring cutscene and playing Interaction's description instead.");
                StartAudio();

                return null;
            }
        }

        public bool IsMovementInteraction(int choice)
        {
            // Uses the same sorted index as Play(int), so the answer describes the option that
            // index plays.
            return GetInteraction(choice).EventType.Equals(InteractableElementType.TRANSITION);
        }

        public int? GetTransitionOrientation(int choice)
        {
            // Non-transition entries return the base default of 0, so this nullable result is
            // never null.
            return GetInteraction(choice).EventData.GetTransitionOrientation();
        }

        public void CheckInteractionCondition()
        {
            // Only entries that have a GameObject to toggle are considered: items and NPCs need an
            // emitter, and transitions need a director and a destination.
            List<FMODEvent> evts = interactionElements.FindAll(interaction => interaction.EventData.IsValidInteraction());
            foreach (FMODEvent evt in evts)
            {
                // Starts as true, so an entry with no conditions ends up active.
                bool setActiveState = true;
                foreach (FMODOptionCondition condition in evt.Conditions)
                {
                    float finalParamCurr, finalParamTarget;
                    // The comparison uses the second output, the final combined value FMOD
                    // reports, not the first one.
                    RuntimeManager.StudioSystem.getParameterByName(condition.parameter, out finalParamCurr, out finalParamTarget);
                    // Conditions are combined with AND. EQUAL, LESSER and BIGGER compare the value
                    // with target, and any other comparison fails; for example, LESSER with target
                    // 3 holds for 2 and fails for 3.
                    setActiveState &= condition.comparison == ComparisonEnum.EQUAL ? finalParamTarget == condition.target :
                        (condition.comparison == ComparisonEnum.LESSER ? finalParamTarget < condition.target : condition.comparison == ComparisonEnum.BIGGER && finalParamTarget > condition.target);
                    // The first failing condition decides the result, and the remaining conditions
                    // are not read.
                    if (!setActiveState) break;
                }

                var interactionObject = evt.EventData.GetGameObject();
                // The result is applied in both directions, so an object is enabled again once its
                // conditions hold.
                if (interactionObject != null) interactionObject.SetActive(setActiveState);
            }
        }

        public void ChangeRubroState(int state, int areaDistance)
        {
            // Both parameters are global, so every event that uses them reacts, not just
            // currentAudio.
            FMODUnity.RuntimeManager.StudioSystem.setParameterByName("rubro", state);
            FMODUnity.RuntimeManager.StudioSystem.setParameterByName("dist_rubro", areaDistance);
        }

        public void SetTerrainType(TerrainType type)
        {
            // The enum's numeric value becomes the parameter value.
            FMODUnity.RuntimeManager.StudioSystem.setParameterByName("terrain", (float)type);
        }

        protected virtual EventInstance GetInteractableAudio(InteractableElementType interactionType, Predicate<FMODEvent> findCallback = null)
        {
            // An empty list returns a default, unassigned handle instead of creating an instance.
            if (interactionElements.Count == 0)
            {
                return new EventInstance();
            }

            Predicate<FMODEvent> conditions = GetInteractionPredicate(interactionType, findCallback);
            FMODEvent action = interactionElements.Find(conditions);
            if (action == null)
            {
                return new EventInstance();
            }

            // Besides returning the instance, this also stores it in currentAudio.
            currentAudio = RuntimeManager.CreateInstance(action.EventData.GetOptionEvent());
            return currentAudio;
        }

        protected virtual List<FMODEvent> GetInteractables(InteractableElementType interactionType, Predicate<FMODEvent> findCallback = null)
        {
            if (interactionElements.Count == 0)
            {
                // Returns a new empty list rather than null, so callers can call FirstOrDefault on
                // the result directly.
                return new List<FMODEvent>();
            }

            Predicate<FMODEvent> conditions = GetInteractionPredicate(interactionType, findCallback);
            return interactionElements.FindAll(conditions);
        }

        private int GetOrientationTagDirection(int exitSelected, int orientation)
        {
            // For inputs from 0 to 3 the difference lies between -3 and 3. Even differences keep
            // their magnitude, and odd negative ones wrap by adding 4. For example, exit 0 with
            // orientation 1 gives -1, then 3; exit 0 with orientation 2 gives -2, then 2; exit 3
            // with orientation 0 gives 3. The result stays between 0 and 3.
            int shortestDirection = exitSelected - orientation;

            int normalizedDirection;
            if (Mathf.Abs(shortestDirection) % 2 == 0) { normalizedDirection = Mathf.Abs(shortestDirection); } // check if rotation is on the X axis or not
            else { normalizedDirection = shortestDirection < 0 ? shortestDirection + 4 : shortestDirection; } // check whether to rotate clockwise, and normalize rotation by shifting it

            return normalizedDirection;
        }

        private Predicate<FMODEvent> GetInteractionPredicate(InteractableElementType interactionType, Predicate<FMODEvent> findCallback = null)
        {
            // The base predicate matches entries of the requested category.
            Predicate<FMODEvent> conditions = element => element.EventType.Equals(interactionType);

            if (findCallback != null)
            {
                conditions += findCallback;
            }

            return conditions;
        }

        private FMODEvent GetInteraction(int choice)
        {
            // Descriptions and inactive entries are dropped, so the index counts only the options
            // currently on offer.
            List<FMODEvent> activeInteractions = interactionElements.FindAll(evt => !evt.EventType.Equals(InteractableElementType.DESCRIPTION) && evt.EventData.IsActiveInteraction());
            // The warning does not stop the lookup, so callers must pass an index below the count.
            if (activeInteractions.Count <= choice)
            {
                Debug.LogWarning("[System] Possible interactions are less than selected option. Is there any option disabled in " + this.transform.parent.name + "?");
            }

            // Sorting with SortEvents sets the index order: categories in descending enum order
            // and transitions by orientation index, regardless of inspector order.
            activeInteractions.Sort(FMODEvent.SortEvents);
            return activeInteractions[choice];
        }

        private void RefreshUI()
        {
            foreach (FMODEvent evt in interactionElements)
            {
                // Null data gives a null type, which never equals the expected type, so empty
                // entries also receive new data.
                Type dataType = evt.EventData?.GetType();

                switch (evt.EventType)
                {
                    case InteractableElementType.DESCRIPTION:
                        // Replacing the object discards the old data, so changing an entry's
                        // category in the inspector clears its fields.
                        if (!typeof(FMODDescriptionData).Equals(dataType))
                        {
                            evt.EventData = new FMODDescriptionData();
                        }
                        break;
                    case InteractableElementType.NPC:
                        if (!typeof(FMODNpcData).Equals(dataType))
                        {
                            evt.EventData = new FMODNpcData();
                        }
                        break;
                    case InteractableElementType.ITEM:
                        if (!typeof(FMODItemData).Equals(dataType))
                        {
                            evt.EventData = new FMODItemData();
                        }
                        break;
                    case InteractableElementType.TRANSITION:
                        if (!typeof(FMODTransitionData).Equals(dataType))
                        {
                            evt.EventData = new FMODTransitionData();
                        }
                        break;
                }
            }
        }

        private void ResumeFromTimeline(PlayableDirector director)
        {
            // Unsubscribe first so the handler does not build up when the same director is played
            // again; it is removed from the director that stopped, not a newer current one.
            director.stopped -= ResumeFromTimeline;
            // Clearing it makes IsPaused fall back to the audio instance and removes the cutscene
            // from IsPlaying.
            currentInteraction = null;
        }
    }
}
