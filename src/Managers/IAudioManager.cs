/*
 * Contract for the game's audio manager. It covers initialization, pausing or resuming audio
 * groups for a game state, reading and changing group volumes, and playing a group's sample,
 * optionally checked against a component by a MixerGroupValidator. ChangeVolumeOf reports success
 * as a bool, and GetInitialVolume returns a pair of floats.
 */
using AudioGame.Audio;
using AudioGame.Audio.ScriptableObjects.Validator;
using JetBrains.Annotations;
using UnityEngine;

namespace AudioGame.Managers
{
    public interface IAudioManager
    {
        GameManager GameManager { get; }
        void Init();

        void PauseOrPlay(GameManager.GameState gameState, PauseGroupsAction actionType);

        bool ChangeVolumeOf(string group, [CanBeNull] string groupMapValue = "", float? value = null);

        void ChangeVolumes();

        decimal GetPercentageVolume(string groupName);
        (float, float) GetInitialVolume(string groupName);

        bool PlaySample(string groupName, Component componentToValidate = null,
            MixerGroupValidator validator = null);
    }
}
