/// <summary>
/// Bomb set places of a bomb-mode map. The name is part of the radar icon's resource path.
/// </summary>
public enum BombPlaceType
{
    A,
    B
}
