/// <summary>
/// Ground surface kinds accepted by IAudioRef.SetTerrainType.
/// </summary>
public enum TerrainType
{
    GRAVEL,
    FOLIAGE,
    WATER,
    DEEPWATER,
    STONE,
    WOOD
}
