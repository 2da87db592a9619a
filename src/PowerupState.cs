/// <summary>
/// The penguin's powerup; None when he has none.
/// </summary>
public enum PowerupState
{
    None,
    Active,
    Rocket,
    Belly,
    Board,
    Sleigh
}
