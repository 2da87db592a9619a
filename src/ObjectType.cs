/// <summary>
/// What a pool holds, and so how TerrainCake places its items.
/// </summary>
public enum ObjectType
{
    Obstacle,
    Explosive,
    Gate,
    Coin,
    Decoration,
    Mountain,
    Cloud,
    Powerup_Icon_Rocket,
    Powerup_Icon_Belly,
    Powerup_Icon_Board,
    Powerup_Icon_Sleigh
}
