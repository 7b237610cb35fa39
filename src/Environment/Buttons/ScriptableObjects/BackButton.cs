/*
 * Recognises the exact action string "Back", so InteractButton.CreateFrom can pick this button
 * from a list.
 */
using System;
using UnityEngine;

namespace AudioGame.Environment.Buttons.ScriptableObjects
{
    [CreateAssetMenu(fileName = "BackButton",
        menuName = "AudioGame/ScriptableObjects/Interactions/BackButton")]
    [System.Obsolete("This back action is not necessary anymore. Please, don't use this! Will removed in next versions")]
    public class BackButton : InteractButton
    {

        protected const string goal = "Back";
        public override bool Condition(string action)
        {
            // string.Equals compares ordinally and is case-sensitive, so "back" does not match.
            return goal.Equals(action);
        }
    }
}
