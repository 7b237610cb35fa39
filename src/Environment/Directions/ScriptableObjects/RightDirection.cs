/*
 * Moves the player to the next choice or area when the horizontal axis is positive. SelectChoice
 * steps the choice index up and wraps, SeekDestination picks the following area, and
 * TransitionComplete records the destination on the visited-area stack.
 */
namespace AudioGame.Environment.Directions.ScriptableObjects
{
    using UnityEngine;

    [CreateAssetMenu(fileName = "RightDirection", 
        menuName = "AudioGame/ScriptableObjects/Movement/RightDirection")]
    public class RightDirection : MoveDirection
    {
        public override bool Condition(Vector2 movementAxis)
        {
            return movementAxis.x > 0;
        }

        public override int SelectChoice(int currentChoice, Area currentArea)
        {
            if (currentArea == null)
            {
                throw new UnityException("Player's current area is invalid");
            }
            var totalChoices = GetChoices(currentArea);

            // While Rubro is chasing, a random index from 0 to totalChoices minus one replaces
            // stepping.
            if (IsRubroActive(currentArea))
            {
                return Random.Range(0, totalChoices);
            }

            // With three choices, 0 goes to 1, 1 goes to 2, and 2 wraps to 0.
            if (currentChoice != (totalChoices - 1))
            {
                return currentChoice + 1;
            }

            return 0;
        }

        public override (Area destinationArea, int destinationIndex) SeekDestination(System.Collections.Generic.List<Area> areas, Area currentArea)
        {
            var currentAreaIndex = FindIndexByArea(areas, currentArea);
            // The last area stays in place. An area missing from the list gives -1, so index 0,
            // the first area, is chosen.
            var destinationAreaIndex = currentAreaIndex < areas.Count - 1 ? currentAreaIndex + 1 : currentAreaIndex;
            return (areas[destinationAreaIndex], destinationAreaIndex);
        }

        public override void TransitionComplete(ref System.Collections.Generic.Stack<Area> visitedAreas, Area destinationArea)
        {
            // An area already on the stack is not pushed again, so revisits add no duplicates.
            if (!visitedAreas.Contains(destinationArea))
            {
                visitedAreas.Push(destinationArea);
            }
        }
    }
}
