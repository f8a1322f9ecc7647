/*
 * Holds gadget bonuses in percent as multipliers: +20 fire rate or damage gives 1.2, while +25
 * accuracy gives 1/1.25 = 0.8, narrowing the spread angle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.Tools
{
    public class GadgetBoost : MonoBehaviour
    {
        public float FireRate;
        public float Damage;
        public float Accuracy;

        public float FireRateModifier
        {
            get { return 1f + FireRate / 100; }
        }

        public float DamageModifier
        {
            get { return 1f + Damage / 100; }
        }

        public float AccuracyModifier
        {
            get { return 1f / (1f + Accuracy / 100); }
        }
    }
}
