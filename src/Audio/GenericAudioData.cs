/*
 * Holds, as an asset created from the editor menu, the AudioInfo entries for generic area events,
 * the four orientation tags (front, right, back and left), and the UI back and intro sounds.
 */
using AudioGame.Audio;
using UnityEngine;

namespace AudioGame.Audio
{
    [CreateAssetMenu(fileName = "GenericAudioData",
        menuName = "AudioGame/ScriptableObjects/Audio/GenericAudioData")]
    public class GenericAudioData : ScriptableObject
    {
        [Header("Area Generic Events")]
        public AudioInfo ExploreArea;
        public AudioInfo AreaPaths;
        public AudioInfo TalkToNPC;

        [Header("Orientation Tag Switches")]
        public AudioInfo OrientationTagFront;
        public AudioInfo OrientationTagRight;
        public AudioInfo OrientationTagBack;
        public AudioInfo OrientationTagLeft;

        [Header("UI Events")]
        public AudioInfo Back;
        public AudioInfo Intro;
    }
}
