/*
 * Serializable entry that links an interaction type to its AudioSource, optional cutscene
 * director, destination area and ordering index, as read by AudioSourceRef's lookups.
 */
using System;
using AudioGame.Audio;
using AudioGame.Environment;
using UnityEngine;
using UnityEngine.Playables;

namespace AudioGame.Audio.Fallback
{
    [Serializable]
    public struct InteractableAudioSource
    {
        public InteractableElementType InteractionType;
        public AudioSource Audio;
        public PlayableDirector Director;
        public Area DestinationArea;
        public int ListIndex;
    }
}
