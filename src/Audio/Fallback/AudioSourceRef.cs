/*
 * Plays interaction audio for one object using plain Unity AudioSources and Timeline directors,
 * and implements IAudioRef. Serialized InteractableAudioSource entries are filtered by type
 * through a shared predicate builder, and choice-based lookups order them by ListIndex. Awake
 * caches the main camera's AudioListener and picks a main ITEM source. The Play methods then store
 * the chosen source in currentAudio, which IsPlaying, IsPaused and TooglePause read. PlayTimeline
 * starts a cutscene director and hooks its stopped event to a handler that unsubscribes and mutes
 * the timeline's audio tracks. Several IAudioRef members only log a warning here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AudioGame.Audio.FMOD;
using AudioGame.Data;
using AudioGame.Environment;
using AudioGame.Environment.Graphs;
using AudioGame.UnityExtensions.AudioSourceExts;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.Timeline;
using Debug = UnityEngine.Debug;

namespace AudioGame.Audio.Fallback
{
    [DisallowMultipleComponent]
    public class AudioSourceRef : MonoBehaviour, IAudioRef
    {
        /// <summary>
        /// Holds entries of every interaction type. Each lookup below filters this list by
        /// InteractionType, and choice-based lookups also order it by ListIndex.
        /// </summary>
        [Header("Audio References")] [SerializeField]
        protected List<InteractableAudioSource> interactionElements;

        /// <summary>
        /// Supplies the fixed clips used by Play(int) and PlayRubroIntro.
        /// </summary>
        [SerializeField]
        protected GenericAudioData genericAudioData;


        /// <summary>
        /// Source chosen as the main ITEM in InitComponents. TooglePause pauses and resumes it
        /// together with currentAudio.
        /// </summary>
        protected AudioSource mainItem;
        /// <summary>
        /// Source most recently chosen or started by a Play method. IsPlaying, IsPaused and
        /// TooglePause read it, and Play(int) reuses it when it is set.
        /// </summary>
        protected AudioSource currentAudio;

        /// <summary>
        /// Director started by PlayTimeline. It stays assigned after the cutscene stops, and
        /// IsPlaying counts it only while its state is Playing.
        /// </summary>
        protected PlayableDirector currentInteraction;

        /// <summary>
        /// AudioListener on the main camera, found by Validate. The AudioSource on the same
        /// GameObject is the fallback output for Play(int) and PlayRubroIntro.
        /// </summary>
        protected AudioListener audioListener;
        /// <summary>
        /// Result of Validate, cached in Awake. When it is false, Play(InteractableElementType)
        /// only warns and still proceeds.
        /// </summary>
        public bool IsValid { get; protected set; }

        /// <summary>
        /// True while either the last selected source is playing or paused, or the running cutscene
        /// director is playing.
        /// </summary>
        public bool IsPlaying
        {
            get
            {
                return (currentAudio != null && (currentAudio.isPlaying || currentAudio.IsPaused())) ||
                       (currentInteraction != null && currentInteraction.state.Equals(PlayState.Playing));
            }
        }

        public bool IsPaused
        {
            // AudioListener.pause is Unity's global listener pause, so this is true whenever all
            // audio is paused, even if currentAudio is null.
            get { return AudioListener.pause || (currentAudio != null && currentAudio.IsPaused()); }
        }

        public PlayableDirector CurrentInteraction { get { return currentInteraction; } protected set { currentInteraction = value; } }

        private void Awake()
        {
            IsValid = Validate();

            InitComponents();
        }

        public bool Validate()
        {
            // Camera.main looks up the camera tagged MainCamera. Such a camera must exist, because
            // the next line dereferences the result.
            Camera mainCamera = Camera.main;

            audioListener = mainCamera.GetComponent<AudioListener>();

            // Validity depends only on finding an AudioListener; no AudioSource is checked.
            return audioListener != null;
        }

        public bool ContainsType(InteractableElementType interactionType)
        {
            // Only the first entry of this type is inspected. If that entry has a null Audio, the
            // result is false even when a later entry of the same type has audio.
            return GetInteractableAudio(interactionType) != null;
        }

        public int TypeCount(InteractableElementType eventType)
        {
            // Counts entries of the type whether or not they carry an AudioSource or a director.
            return interactionElements.Count(evt => evt.InteractionType.Equals(eventType));
        }

        public void Play(InteractableElementType interactionType)
        {
            if (!IsValid)
            {
                Debug.LogWarning(
                    "AudioSource is invalid. Do you have an 'AudioListener' component attached to the 'MainCamera'?");
            }

            // currentAudio is overwritten even when no entry matches, which leaves it null so that
            // IsPlaying reports false.
            currentAudio = GetInteractableAudio(interactionType);

            // Playback happens only outside debug builds. In a debug build the source is still
            // selected but stays silent.
            if (!Debug.isDebugBuild)
            {
                currentAudio?.Play();
            }
        }

        public virtual void PlayItem(int index)
        {
            // For an out-of-range index, ElementAtOrDefault yields a default struct whose Audio is
            // null, so nothing plays. Index 0 is the first ITEM entry in list order.
            var item = GetInteractables(InteractableElementType.ITEM).ElementAtOrDefault(index);
            if (item.Audio != null)
                item.Audio.Play();
        }

        public virtual void PlayItem(string name)
        {
            // Matches on the AudioSource GameObject's name, and the first hit wins. When nothing
            // matches, Find returns a default struct and nothing plays.
            var item = GetInteractables(InteractableElementType.ITEM)
                .Find(i => i.Audio != null && i.Audio.name == name);
            if (item.Audio != null)
                item.Audio.Play();
        }

        protected virtual void InitComponents()
        {
            var itemsAvailable = GetInteractables(InteractableElementType.ITEM);

            if (itemsAvailable.Count > 0)
            {
                InteractableAudioSource item;
                // if there is only one task on the list, it will be the main one
                if (itemsAvailable.Count == 1)
                {
                    item = itemsAvailable.First();
                }
                else
                {
                    // With several items, the first one whose GameObject is tagged MainItem is
                    // preferred. A default struct with null Audio means no tag matched, so the
                    // first item is used instead.
                    item = itemsAvailable.Find(item => item.Audio != null && item.Audio.tag == "MainItem");
                    if (item.Audio == null)
                        item = itemsAvailable.First();
                }

                // mainItem stays null when there are no ITEM entries, and also when the chosen
                // entry has no AudioSource.
                mainItem = item.Audio;
            }
        }

        public void Play(int choice)
        {
            Debug.Log("Play(choice, rotation) for AudioSourceRef needs refactoring.");
            string orientationTag = "";

            AudioClip playClip = null;
            AudioMixerGroup output = null;

            if (orientationTag.Length == 0)
            {
                // A choice of 1 selects ExploreArea and 2 selects AreaPaths. Any other value,
                // including 0 or a negative number, selects TalkToNPC.
                AudioInfo audioByChoice = choice switch
                {
                    1 => genericAudioData.ExploreArea,
                    2 => genericAudioData.AreaPaths,
                    _ /*0*/ => genericAudioData.TalkToNPC
                };

                playClip = audioByChoice.clip;
                output = audioByChoice.output;
            }
            else if (orientationTag.Length == 1)
            {
                var interaction = GetInteraction(choice);
                playClip = interaction.Audio != null ? interaction.Audio.clip : null;
                output = interaction.Audio != null ? interaction.Audio.outputAudioMixerGroup : null;

                if (orientationTag.StartsWith("2"))
                {
                    if (Debug.isDebugBuild)
                        Debug.LogWarning(
                            "OrientationTag needs to be reviewed for AudioSourceRef. Returning default Value of 0");

                    AudioInfo orientationAudioInfo = 0 switch
                    {
                        1 => genericAudioData.OrientationTagRight,
                        2 => genericAudioData.OrientationTagBack,
                        3 => genericAudioData.OrientationTagLeft,
                        _ /*0*/ => genericAudioData.OrientationTagFront
                    };

                    playClip = orientationAudioInfo.clip;
                    output = orientationAudioInfo.output;
                }
            }

            // The method returns early only when nothing was resolved and no source exists yet. If
            // a previous currentAudio exists, the clip and group below are still assigned, even
            // when both are null.
            if (currentAudio == null && playClip == null && output == null)
            {
                Debug.LogWarning(orientationTag +
                                 ": No AudioSource associated with this interaction, so it is ignored.");
                return;
            }

            if (currentAudio == null)
            {
                // Falls back to an AudioSource on the same GameObject as the cached AudioListener,
                // which must be present for the assignments below.
                currentAudio = audioListener.GetComponent<AudioSource>();
            }

            // The clip is written into whichever source currentAudio holds, which may have been
            // picked by an earlier Play(InteractableElementType) call, and it replaces that
            // source's clip.
            currentAudio.clip = playClip;
            currentAudio.outputAudioMixerGroup = output;

            currentAudio.Play();
        }

        public Area PlayTimeline(int choice)
        {
            // choice indexes the non-DESCRIPTION entries in the order produced by GetInteraction.
            var interaction = GetInteraction(choice);
            if (interaction.Director != null)
            {
                currentInteraction = interaction.Director;
                // The handler is subscribed on every start, and ResumeFromTimeline removes it when
                // this director stops.
                currentInteraction.stopped += ResumeFromTimeline;
                currentInteraction.Play();
                // Only the cutscene path returns a destination area. The audio-only path falls
                // through to the warning and returns null.
                return interaction.DestinationArea;
            }
            else
            {
                // Without a director, the entry's own AudioSource is played instead and becomes
                // currentAudio.
                currentAudio = interaction.Audio;
                currentAudio.Play();
            }

            Debug.LogWarningFormat(
                "No PlayableDirector available. Ignoring cutscene and playing Interaction's description instead.");
            return null;
        }

        public bool IsMovementInteraction(int choice)
        {
            Debug.LogWarningFormat(
                "'IsMovementInteraction' method called on AudioSourceRef, but it is not implemented. Returning false as a default Value.");
            return false;
        }

        public void CheckInteractionCondition()
        {
            Debug.LogWarningFormat(
                "'CheckCondition' method called on AudioSourceRef, but it is not implemented.");
        }

        public void PlayRubro()
        {
            Debug.LogWarningFormat(
                "'PlayRubro' method called on AudioSourceRef, but it is not implemented.");
        }

        public void PlayRubroEscaped()
        {
            Debug.LogWarningFormat(
                "'PlayRubroEscaped' method called on AudioSourceRef, but it is not implemented.");
        }

        public void PlayDefeat()
        {
            Debug.LogWarningFormat(
                "'PlayDefeat' method called on AudioSourceRef, but it is not implemented.");
        }

        public void PlayDirectionHint(int rotation)
        {
            Debug.LogWarningFormat(
                "'PlayDirectionHint' method called on AudioSourceRef, but it is not implemented.");
        }


        public void PlayConfirmationSound()
        {
            Debug.LogWarningFormat(
                "'PlayConfirmationSound' method called on AudioSourceRef, but it is not implemented.");
        }

        public void TooglePause(bool paused = true)
        {
            // Handles both the main item and the last played source, skipping nulls, so the call
            // does nothing before either is set.
            foreach (var source in new[] { mainItem, currentAudio })
            {
                if (source != null)
                {
                    if (paused)
                    {
                        source.PauseWithState();
                    }
                    else
                    {
                        source.UnPauseWithState();
                    }
                }
            }
        }

        public void ChangeRubroState(int state, int areaDistance)
        {
            Debug.LogWarningFormat(
                "'ChangeRubroState' method called on AudioSourceRef, but it is not implemented.");
        }

        public void SkipEvent()
        {
            Debug.LogWarningFormat(
                "'SkipEvent' method called on AudioSourceRef, but it is not implemented.");
        }

        public void SetTerrainType(TerrainType terrainType)
        {
            Debug.LogWarningFormat(
                "'SetTerrainType' method called on AudioSourceRef, but it is not implemented.");
        }

        /// <summary>
        /// Unsubscribes first so that the Stop call below cannot re-enter this handler. Only the
        /// director that stopped is touched, even when a newer cutscene is current.
        /// </summary>
        private void ResumeFromTimeline(PlayableDirector director)
        {
            director.stopped -= ResumeFromTimeline;

            director.Stop();

            // The director's playableAsset must be a TimelineAsset, because the cast throws for
            // any other asset type.
            var tracks = ((TimelineAsset)director.playableAsset).GetOutputTracks();
            foreach (TrackAsset track in tracks)
            {
                // The type check uses exact equality, so only tracks whose runtime type is
                // AudioTrack itself are matched, not its subclasses. Tracks that are already muted
                // are skipped.
                if (!track.GetType().Equals(typeof(TrackAsset)) && track.GetType().Equals(typeof(AudioTrack)) &&
                    !track.muted)
                {
                    // Given the unmuted check above, flipping the flag always mutes the track.
                    track.muted = !track.muted;
                }
            }
        }

        public int? GetTransitionOrientation(int choice)
        {
            // TRANSITION entries are taken in serialized list order, not sorted by ListIndex, and
            // the ListIndex of the choice-th one is returned. An out-of-range choice throws, and a
            // found value is never null.
            var transitionAudios = interactionElements.FindAll(a =>
                a.InteractionType.Equals(InteractableElementType.TRANSITION));
            return transitionAudios[choice].ListIndex;
        }

        public void PlayRubroIntro()
        {
            if (currentAudio == null)
            {
                // Uses the same listener fallback as Play(int).
                currentAudio = audioListener.GetComponent<AudioSource>();
            }

            // When genericAudioData is null, both clip and output become null. Otherwise the Intro
            // clip and mixer group are copied onto the source.
            currentAudio.clip = genericAudioData?.Intro.clip;
            currentAudio.outputAudioMixerGroup = genericAudioData?.Intro.output;

            // As in Play(InteractableElementType), the intro plays only outside debug builds.
            if (!Debug.isDebugBuild)
            {
                currentAudio?.Play();
            }
        }

        protected virtual AudioSource GetInteractableAudio(InteractableElementType interactionType,
            Predicate<InteractableAudioSource> findCallback = null)
        {
            // With no entries at all, returns null without building a predicate.
            if (interactionElements.Count > 0)
            {
                var predicate = GetInteractionPredicate(interactionType, findCallback);
                // Find on a list of structs returns the default value when nothing matches, so a
                // missing type yields a null Audio rather than an exception.
                return interactionElements.Find(predicate).Audio;
            }

            return null;
        }

        protected virtual List<InteractableAudioSource> GetInteractables(InteractableElementType interactionType,
            Predicate<InteractableAudioSource> findCallback = null)
        {
            // Always returns a list, empty when nothing matches, so callers can read Count without
            // a null check.
            List<InteractableAudioSource> interactions = new();
            if (interactionElements.Count > 0)
            {
                var predicate = GetInteractionPredicate(interactionType, findCallback);
                interactions = interactionElements.FindAll(predicate);
            }

            return interactions;
        }

        private int GetOrientationTagDirection(int exitSelected, int orientation)
        {
            int direction = exitSelected - orientation;
            int orientationTagDirection;
            if (Mathf.Abs(direction) % 2 == 0)
            {
                orientationTagDirection = Mathf.Abs(direction);
            }
            else if (direction < 0)
            {
                orientationTagDirection = direction + 4;
            }
            else
            {
                orientationTagDirection = direction;
            }

            return orientationTagDirection;
        }

        private Predicate<InteractableAudioSource> GetInteractionPredicate(InteractableElementType interactionType,
            Predicate<InteractableAudioSource> findCallback = null)
        {
            // The base filter matches on InteractionType, and the optional callback narrows it
            // further.
            Predicate<InteractableAudioSource> predicate =
                element => element.InteractionType.Equals(interactionType);

            if (findCallback is not null)
            {
                // Copying the current delegate into matchesType keeps the combined lambda from
                // capturing predicate itself. Otherwise it would call its own reassigned value and
                // recurse without end.
                var matchesType = predicate;
                predicate = element => matchesType(element) && findCallback(element);
            }

            return predicate;
        }

        private InteractableAudioSource GetInteraction(int choice)
        {
            // DESCRIPTION entries are excluded, so choice counts only the other interaction types.
            var selectedAudios = interactionElements.FindAll(evt =>
                !InteractableElementType.DESCRIPTION.Equals(evt.InteractionType));

            // Entries with ListIndex 0 come first, then the rest in ascending order: for example,
            // 3, 0, 1, -1 sort to 0, -1, 1, 3. List.Sort is not stable, so entries that share a
            // ListIndex can come out in any order.
            selectedAudios.Sort((a, b) =>
            {
                if (a.ListIndex == 0 && b.ListIndex == 0)
                    return 0;
                if (a.ListIndex == 0)
                    return -1;
                if (b.ListIndex == 0)
                    return 1;
                return a.ListIndex.CompareTo(b.ListIndex);
            });
            // A choice outside the filtered list throws ArgumentOutOfRangeException from the list
            // indexer.
            return selectedAudios[choice];
        }
    }
}
