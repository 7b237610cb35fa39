/*
 * Declares an empty audio data asset that can be created from the editor menu.
 */
using UnityEngine;

namespace AudioGame.Audio
{
    [CreateAssetMenu(fileName = "GenericWwiseData",
        menuName = "AudioGame/ScriptableObjects/Audio/GenericWwiseData")]
    public class GenericWwiseData : ScriptableObject
    {
    }
}
