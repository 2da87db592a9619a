/// <summary>
/// The faces of the terrain mesh that TerrainCake builds lists for.
/// </summary>
public enum TerrainCakeSegment
{
    Front,
    Top,
    Bottom
}
