/*
 * Serializable pair of a direction label and the AudioClip that goes with it.
 */
using System;
using AudioGame.Audio;
using UnityEngine;

namespace AudioGame.Environment.Data
{
    [Serializable]
    public struct OrientationDirection
    {
        public string direction;
        public AudioClip audio;
    }
}
