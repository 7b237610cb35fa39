/*
 * Serializable rule that compares one FMOD parameter against a target value, using a
 * ComparisonEnum mode.
 */
using System;
using FMODUnity;

namespace AudioGame.Audio.FMOD
{
    [Serializable]
    public struct FMODOptionCondition
    {
        [ParamRef]
        public string parameter;
        public ComparisonEnum comparison;
        public float target;
    }
}
