/*
 * Holds FMOD event references for the direction hint, the Rubro intro and escape, the player's
 * defeat and the UI confirmation sound. It is an asset created from the editor menu, with a flag
 * that can skip the Rubro intro.
 */
using AudioGame.Audio;
using FMODUnity;
using UnityEngine;

namespace AudioGame.Audio
{
    [CreateAssetMenu(fileName = "GenericFMODData",
        menuName = "AudioGame/ScriptableObjects/Audio/GenericFMODData")]
    public class GenericFMODData : ScriptableObject
    {
        [Header("Direction Hint Event")]
        public EventReference OrientationTag;

        [Header("Rubro Events")]
        [Tooltip("Skip enemy audio introduction? This is great for gameover tests on Unity Editor")]
        public bool skipRubroIntro;
        public EventReference RubroIntro;
        public EventReference RubroEscape;
        public EventReference PlayerDefeated;

        [Header("UI Events")]
        public EventReference ConfirmationSound;
    }
}
