/// <summary>
/// State of the bomb on the ground in bomb mode.
/// </summary>
public enum BombState
{
    Droped,
    Planted,
    Diffused,
    Exploded
}
