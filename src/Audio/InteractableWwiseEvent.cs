/*
 * Serializable interaction entry that carries a type, the director playing its timeline, an
 * ordering index and a destination area. Unlike InteractableAudioSource, it has no AudioSource
 * field.
 */
using System;
using AudioGame.Audio;
using AudioGame.Environment;
using UnityEngine;
using UnityEngine.Playables;

namespace AudioGame.Audio
{
    [Serializable]
    public struct InteractableWwiseEvent
    {
        public InteractableElementType InteractionType;
        [Tooltip("PlayableDirector which is going to play the interaction timeline")]
        public PlayableDirector Director;
        [Header("Possible Optionals")]
        [Tooltip("Indicates the order of this element in its interactionType. \nShould be clock-wise for Transitions")]
        public int ListIndex;
        [Tooltip("Next Area, to be used only for Transitions")]
        public Area DestinationArea;
    }
}
