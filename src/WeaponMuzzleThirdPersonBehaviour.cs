/*
 * Third-person muzzle variant: stores the third-person weapon, then starts and hides its muzzles.
 */
using UnityEngine;

public class WeaponMuzzleThirdPersonBehaviour : WeaponMuzzleBehaviour
{
    private WeaponThirdPersonBehaviour _thirdPesonWweapon;
    
    public void SetupThirdPersonWeapon(WeaponThirdPersonBehaviour weapon)
    {
        _thirdPesonWweapon = weapon;
        InitMuzzles();
    }
}
