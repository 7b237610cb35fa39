/*
 * Holds data for a transition option: an option event, a PlayableDirector cutscene, the
 * destination area and an orientation index. The entry is active only when the director and
 * destination are set and the director's GameObject is active. It qualifies for condition checks
 * whenever the director and destination are set, whether or not it is active.
 */
using FMODUnity;
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace AudioGame.Audio.FMOD
{
    [Serializable]
    class FMODTransitionData : FMODEventData
    {
        public EventReference OptionEvent;
        [SerializeReference] public PlayableDirector TransitionObject;
        [SerializeReference] public Environment.Area DestinationArea;
        /// <summary>
        /// Orders transitions in GetInteraction and becomes the 'global_direction' parameter in
        /// Play(int).
        /// </summary>
        public int TransitionIndex;

        public override bool IsActiveInteraction() { return TransitionObject != null && TransitionObject.gameObject.activeSelf && DestinationArea != null; }
        public override bool IsValidInteraction() { return TransitionObject != null && DestinationArea != null; }
        public override GameObject GetGameObject() { return this.TransitionObject.gameObject; }
        public override EventReference GetOptionEvent() { return this.OptionEvent; }
        public override PlayableDirector GetTransitionInteraction() { return this.TransitionObject; }
        public override Environment.Area GetTransitionDestination() { return this.DestinationArea; }
        public override int GetTransitionOrientation() { return this.TransitionIndex; }
    }
}
