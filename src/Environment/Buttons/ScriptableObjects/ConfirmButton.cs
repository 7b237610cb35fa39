/*
 * Recognises the action string "Confirm" and asks the current area whether a choice index is a
 * movement interaction.
 */
namespace AudioGame.Environment.Buttons.ScriptableObjects
{
    using System;
    using UnityEngine;

    [CreateAssetMenu(fileName = "ConfirmButton", 
        menuName = "AudioGame/ScriptableObjects/Interactions/ConfirmButton")]
    public class ConfirmButton : InteractButton
    {
        protected const string goal = "Confirm";

        public bool CheckChoice(int currentChoice, Area currentArea)
        {
            // currentArea must not be null; the answer comes wholly from
            // Area.IsMovementInteraction.
            return currentArea.IsMovementInteraction(currentChoice);
        }

        public override bool Condition(string action)
        {
            return goal.Equals(action);
        }
    }
}
