/*
 * Serializable set of five animation clips for a weapon (idle, shoot, reload, wield, unwield),
 * editable per weapon.
 */
using System;
using UnityEngine;

namespace CaltaTix.Legion
{
    [Serializable]
    public class WeaponAnimSet
    {
        public AnimationClip IdleAnimation;
        public AnimationClip ShootAnimation;
        public AnimationClip ReloadAnimation;
        public AnimationClip WieldAnimation;
        public AnimationClip UnwieldAnimation;
    }
}
