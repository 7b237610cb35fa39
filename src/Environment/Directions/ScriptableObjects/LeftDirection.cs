/*
 * Moves the player to the previous choice or area when the horizontal axis is negative.
 * SelectChoice steps the choice index down and wraps, SeekDestination picks the preceding area in
 * a list, and TransitionComplete pops the visited-area stack.
 */
namespace AudioGame.Environment.Directions.ScriptableObjects
{
    using UnityEngine;
    [CreateAssetMenu(fileName = "LeftDirection", 
        menuName = "AudioGame/ScriptableObjects/Movement/LeftDirection")]
    public class LeftDirection : MoveDirection
    {
        public override bool Condition(Vector2 movementAxis)
        {
            return movementAxis.x < 0;
        }

        public override int SelectChoice(int currentChoice, Area currentArea)
        {
            if (currentArea == null)
            {
                throw new UnityException("Player's current area is invalid");
            }
            var totalChoices = GetChoices(currentArea);

            // While Rubro is chasing, the choice is random from 0 to totalChoices minus one,
            // because the int overload of Random.Range excludes its maximum.
            if (IsRubroActive(currentArea))
            {
                return Random.Range(0, totalChoices); 
            }

            if (currentChoice > 0)
            {
                return currentChoice - 1;
            }

            // From choice 0 this wraps to the last choice, for example 2 when there are three
            // choices; with zero choices it gives -1.
            return totalChoices - 1;
        }

        public override (Area destinationArea, int destinationIndex) SeekDestination(System.Collections.Generic.List<Area> areas, Area currentArea)
        {
            var currentAreaIndex = FindIndexByArea(areas, currentArea);
            // The first area stays in place instead of moving below index 0.
            var destinationAreaIndex = currentAreaIndex > 0 ? currentAreaIndex - 1 : currentAreaIndex;
            return (areas[destinationAreaIndex], destinationAreaIndex);
        }

        public override void TransitionComplete(ref System.Collections.Generic.Stack<Area> visitedAreas, Area destinationArea)
        {
            // Going back removes the top visited area without looking at destinationArea; an empty
            // stack is left as it is.
            if (visitedAreas.Count > 0)
            {
                visitedAreas.Pop(); 
            }
        }
    }
}
