/*
 * Base asset for strategies that decide whether a given component may play audio.
 */
using UnityEngine;

namespace AudioGame.Audio.ScriptableObjects.Validator
{
    public abstract class MixerGroupValidator : ScriptableObject
    {
        public abstract bool IsValidForPlay(Component componentToCheck);
    }
}
