/*
 * Serializable record of the player's rotation, choice, position and area name, plus arrays of
 * SpawnedRubro and AudioParam entries.
 */
using System;
using System.Linq.Expressions;
using UnityEngine;

namespace AudioGame.Data {
    [Serializable]
    public class SaveData {
        public double playerYRotation;
        public int playerChoice;
        public Vector2 playerPosition;
        public string playerArea;
        public SpawnedRubro[] hasSpawnedRubro;
        public AudioParam[] AudioParams;
    }
}
