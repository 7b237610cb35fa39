/*
 * Supplies DescriptionEvent as the option event by overriding GetOptionEvent to return it.
 */
using FMODUnity;
using UnityEngine;

namespace AudioGame.Audio.FMOD
{
    internal class FMODDescriptionData : FMODEventData
    {
        public EventReference DescriptionEvent;

        public override EventReference GetOptionEvent()
        {
            return DescriptionEvent;
        }
    }
}
