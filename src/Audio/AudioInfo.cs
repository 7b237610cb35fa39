/*
 * Serializable pair of an AudioClip and the AudioMixerGroup that routes its output.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

namespace AudioGame.Audio
{
    [Serializable]
    public struct AudioInfo
    {
        [SerializeField]
        public AudioClip clip;
        [SerializeField]
        public AudioMixerGroup output;
    }
}
