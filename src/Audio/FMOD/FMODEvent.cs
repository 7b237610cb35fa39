/*
 * Describes one inspector-configured audio interaction: its category, the data behind it and the
 * global-parameter conditions that gate its GameObject. FMODEventData gives every category the
 * same query methods with empty defaults, so callers can ask any entry for an emitter, director or
 * orientation without checking its type, and each subclass overrides only what it holds.
 */
using System;
using System.Collections.Generic;

namespace AudioGame.Audio.FMOD
{
    [Serializable]
    public class FMODEvent
    {
        public InteractableElementType EventType;

        [UnityEngine.SerializeReference] public FMODEventData EventData;
        public List<FMODOptionCondition> Conditions;

        // Sort FMODEvents so Transitions are positioned according to their Transition Orientation Index.
        public static int SortEvents(FMODEvent a, FMODEvent b)
        {
            // Two transitions are ordered by orientation index, ascending: indices 2 and 0 give 1,
            // so the index-0 transition comes first.
            if (a.EventType.Equals(b.EventType) && a.EventType.Equals(InteractableElementType.TRANSITION))
            {
                return a.EventData.GetTransitionOrientation().CompareTo(b.EventData.GetTransitionOrientation());
            }
            // All other pairs sort by category in descending enum order, and two entries of the
            // same non-transition category compare as 0.
            return a.EventType.CompareTo(b.EventType) * -1;
        }
    }

    public abstract class FMODEventData
    {
        public virtual bool IsActiveInteraction() { return false; }
        public virtual bool IsValidInteraction() { return false; }
        public virtual UnityEngine.GameObject GetGameObject() { return null; }
        public virtual UnityEngine.Playables.PlayableDirector GetTransitionInteraction() { return null; }
        public virtual Environment.Area GetTransitionDestination() { return null; }
        public virtual int GetTransitionOrientation() { return 0; }
        public virtual FMODUnity.StudioEventEmitter GetEventObject() { return null; }
        public virtual FMODUnity.EventReference GetOptionEvent(){ return new FMODUnity.EventReference(); }
    }
}
