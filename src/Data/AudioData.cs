/*
 * Serializable name-value records: a float audio parameter, and a per-area spawn flag.
 */
using System;

namespace AudioGame.Data
{
    [Serializable]
    public struct AudioParam
    {
        public string Name;
        public float Value;
    }

    [Serializable]
    public struct SpawnedRubro
    {
        public string AreaName;
        public bool Value;
    }
}
