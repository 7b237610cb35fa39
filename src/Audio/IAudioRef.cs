/*
 * Contract for audio backends such as AudioSourceRef. It covers playback and pause state, lookups
 * by interaction type, choice-indexed playback and cutscenes, and game-specific cues such as Rubro
 * playback, direction hints and terrain. PlayTimeline returns an Area for the chosen interaction,
 * and GetTransitionOrientation returns a nullable orientation for a transition choice.
 */
using AudioGame.Audio.Fallback;
using AudioGame.Data;
using UnityEngine.Playables;

namespace AudioGame.Audio
{
    public interface IAudioRef
    {
        bool IsPlaying { get; }
        bool IsPaused { get; }
        PlayableDirector CurrentInteraction { get; }
        bool Validate();
        bool ContainsType(InteractableElementType interactionType);
        int TypeCount(InteractableElementType interactionType);
        AudioGame.Environment.Area PlayTimeline(int choice);
        void Play(InteractableElementType interactionType);
        void Play(int choice);
        void PlayRubroIntro();
        void PlayRubro();
        void PlayRubroEscaped();
        void PlayDefeat();
        void PlayDirectionHint(int playerRotation);
        void PlayConfirmationSound();
        void TooglePause(bool paused = true);
        void CheckInteractionCondition();
        bool IsMovementInteraction(int choice);
        int? GetTransitionOrientation(int choice);
        void ChangeRubroState(int state, int areaDistance);
        void SkipEvent();
        void SetTerrainType(TerrainType terrainType);
    }
}
