/*
 * Decides whether a component may start playing by checking a StudioEventEmitter on it. Play is
 * refused while that emitter's instance is valid and in the PLAYING state, and allowed in every
 * other case, including when no emitter is found.
 */
using AudioGame.Audio.ScriptableObjects.Validator;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

namespace AudioGame.Audio.FMOD.Validator
{
    [CreateAssetMenu(fileName = "MusicGroupValidator", menuName = "AudioGame/ScriptableObjects/Audio/Validators/MusicGroupValidator")]
    public class MusicGroupValidator : MixerGroupValidator
    {
        protected StudioEventEmitter eventEmitter;
        public override bool IsValidForPlay(Component componentToCheck)
        {
            // The emitter found on the first non-null component is cached, and later calls keep
            // using it whatever component they pass.
            if (eventEmitter == null)
            {
                if (componentToCheck != null)
                {
                    componentToCheck.TryGetComponent(out eventEmitter);
                }
            }

            if (eventEmitter != null)
            {
                if (eventEmitter.EventInstance.isValid())
                {
                    var result = eventEmitter.EventInstance.getPlaybackState(out var state);
                    if (result == global::FMOD.RESULT.OK && state == PLAYBACK_STATE.PLAYING)
                        return false;
                }
            }
            return true;
        }
    }
}
