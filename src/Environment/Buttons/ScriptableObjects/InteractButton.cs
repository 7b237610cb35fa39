/*
 * Base for button assets that each recognise one action string through Condition. CreateFrom
 * returns the first button in a list that accepts the action.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AudioGame.Environment.Buttons.ScriptableObjects
{
    public abstract class InteractButton : ScriptableObject
    {
        /// <summary>
        /// Find the button that matches a <paramref name="action"/> string sample
        /// </summary>
        public static InteractButton CreateFrom(string action, List<InteractButton> availableButtons = null)
        {
            // A null or empty list gives null, and so does a list in which no button matches,
            // since Find then returns null.
            if (availableButtons == null || availableButtons.Count == 0)
            {
                return null;
            }

            return availableButtons.Find((button) => button.Condition(action));
        }

        public abstract bool Condition(string action);
    }
}
