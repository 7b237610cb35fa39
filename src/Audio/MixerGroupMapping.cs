/*
 * Describes one volume setting: its PlayerPrefs key, the bus or group name, an FMOD event, whether
 * to play that event once, and an optional validator that decides whether to play.
 */
using AudioGame.Audio.ScriptableObjects.Validator;
using UnityEngine;
using UnityEngine.Audio;
using static FMODUnity.RuntimeManager;

namespace AudioGame.Audio
{
    using FMODUnity;
    using System;

    [Serializable]
    public struct MixerGroupMapping
    {
        [Tooltip("The Unity PlayerPrefs key of settings saved by player choice")]
        public string settingsName;

        [Tooltip("BUS/Group name to change the volume")]
        public string groupName;

        [Tooltip("FMOD event reference")]
        public EventReference eventReference;

        [Tooltip("Play the \"eventReference\" only once and destroy the event imediatelly?")]
        public bool playOneShot;

        [Tooltip("Custom validator ScriptableObject strategy that implements IsValidForPlay() verification to play an audio sample or not")]
        public MixerGroupValidator validator;

        /// <summary>
        /// A mapping is valid only with a non-empty group name and a set event; the settings key
        /// and the validator are not checked.
        /// </summary>
        public bool IsValid => !string.IsNullOrEmpty(groupName) && !eventReference.IsNull;
    }
}
