/*
 * Advances the tutorial once the player switches to a pistol, subscribing to the weapon-change
 * event on start and unsubscribing on destroy so no handler remains after this stage is gone.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;

namespace CaltaTix.Legion.Tutorial
{
    public class ChangeWeapon : TutorialStageBase
    {
        void Start()
        {
            this.MSPFps.OnChangeWeapon += OnChangeWeapon;
        }

        void OnChangeWeapon(WeaponProfile weapon)
        {
            WeaponTemplate weaponTemplate = CoreModel.StaticGameData.GetWeapon(weapon.Id);

            if (weaponTemplate.Category == WeaponCategory.Pistol)
                NextStage();
        }

        void OnDestroy()
        {
            this.MSPFps.OnChangeWeapon -= OnChangeWeapon;
        }
    }
}
