/*
 * Holds data for an item option: an option event and an optional emitter whose GameObject the
 * condition checks toggle. With no emitter the entry still counts as active, but it is left out of
 * condition checks.
 */
using FMODUnity;
using System;
using UnityEngine;
using UnityEngine.Playables;

namespace AudioGame.Audio.FMOD
{
    [Serializable]
    class FMODItemData : FMODEventData
    {
        public EventReference OptionEvent;
        [SerializeReference] public StudioEventEmitter InteractionObject;

        public override bool IsActiveInteraction() { return InteractionObject == null || this.InteractionObject.gameObject.activeSelf; }
        public override bool IsValidInteraction() { return InteractionObject != null; }
        /// <summary>
        /// CheckInteractionCondition calls this only after IsValidInteraction has confirmed an
        /// emitter.
        /// </summary>
        public override GameObject GetGameObject() { return this.InteractionObject.gameObject; }
        public override EventReference GetOptionEvent() { return this.OptionEvent; }
        public override StudioEventEmitter GetEventObject() { return InteractionObject; }
    }
}
