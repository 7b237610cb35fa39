/*
 * Recognises the exact action string "Direction Hint", spaces and capitals included, so CreateFrom
 * can select this button for that input.
 */
namespace AudioGame.Environment.Buttons.ScriptableObjects
{
    using AudioGame.Environment.Graphs.Nodes;
    using AudioGame.Player;
    using UnityEngine;

    [CreateAssetMenu(fileName = "DirectionHintButton",
        menuName = "AudioGame/ScriptableObjects/Interactions/DirectionHintButton")]
    public class DirectionHintButton : InteractButton
    {
        protected const string goal = "Direction Hint";
        
        public override bool Condition(string action)
        {
            return goal.Equals(action);
        }
    }
}
