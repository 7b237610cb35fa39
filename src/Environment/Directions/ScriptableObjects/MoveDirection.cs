using System.Collections.Generic;
using UnityEngine;

namespace AudioGame.Environment.Directions.ScriptableObjects
{
    /// <summary>
    /// Base for horizontal-input strategies that change the interaction choice and step between
    /// areas in a list.
    /// </summary>
    public abstract class MoveDirection : ScriptableObject
    {
        /// <summary>
        /// Condition to verify if the direction is valid to choose
        /// </summary>
        public abstract bool Condition(Vector2 movementAxis);
        /// <summary>
        /// Seek a destination based on <paramref name="currentArea"/>
        /// </summary>
        public abstract (Area destinationArea, int destinationIndex) SeekDestination(List<Area> areas, Area currentArea);

        /// <summary>
        /// Select the new choice after move direction based on <paramref name="currentChoice"/>
        /// </summary>
        public abstract int SelectChoice(int currentChoice, Area currentArea);

        /// <summary>
        /// Complete the direction transition by updating the visited areas
        /// </summary>
        public abstract void TransitionComplete(ref Stack<Area> visitedAreas, Area destinationArea);

        public static int GetChoices(Area currentArea)
        {
            // The number of choices is the area's active interaction count.
            return currentArea.GetActiveInteractionCount();
        }

        public static bool IsRubroActive(Area currentArea)
        {
            return currentArea.IsRubroChasing();
        }

        /// <summary>
        /// Attempt to match the current area searching through area list
        /// </summary>
        /// <param name="searchArea"></param>
        public virtual int FindIndexByArea(List<Area> areas, Area searchArea)
        {
            // Returns -1 when the area is not in the list.
            return areas.FindIndex((area) => area == searchArea);
        }

        public static MoveDirection CreateFrom(Vector2 axis, List<MoveDirection> availableDirections = null)
        {
            if (availableDirections?.Count > 0)
            {
                // The first direction accepting the axis; null when none does or the list is null
                // or empty.
                return availableDirections.Find((direction) => direction.Condition(axis));
            }

            return null;
        }
    }
}
