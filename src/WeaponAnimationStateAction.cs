/// <summary>
/// What WeaponAnimationStateController does when the animator enters a listed state.
/// </summary>
public enum WeaponAnimationStateAction
{
    None,
    PlaySound
}
