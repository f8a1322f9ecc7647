/// <summary>
/// RAY shots hit by raycast at once; PROJECTILE shots spawn a flying projectile.
/// </summary>
public enum WeaponProjectileType
{
    RAY,
    PROJECTILE
}
