/*
 * A tutorial stage that teaches reloading. It caps the weapon at 2 bullets every frame so a reload
 * is needed soon, and it advances on the first reload event of any type.
 */
namespace CaltaTix.Legion.Tutorial
{
    public class ReloadWeapon : TutorialStageBase
    {
        private WeaponShooterBehaviour _shoot;

        private void Start()
        {
            MSPFps.OnReload += OnReload;
            _shoot = MSPFps.ShooterBehaviour;
        }

        private void Update()
        {
            // Only lowers the count; a count of 2 or fewer is left as it is.
            if (_shoot.GetBulletCount() > 2)
            {
                _shoot.SetBulletCount(2);
            }
        }

        private void OnReload(WeaponReloadType reloadType, int leftBullets)
        {
            NextStage();
        }

        private void OnDestroy()
        {
            MSPFps.OnReload -= OnReload;
        }
    }
}
