/*
 * Computes a weapon's balance figures for a given distance, armor percentage, aiming state and
 * gadget boost. SetParameters derives per-shot damage and the fire interval, then simulates
 * consecutive shots whose spread grows with recoil, adding each shot's damage times its hit chance
 * until 100 hp is reached. The averages and shot count from that loop become the exposed
 * probability, spread, kill time and damage rate. The two private result fields carry the interval
 * and accuracy multiplier into CalculateCurrentAngle, so they are set before the loop.
 */
using CaltaTix.Legion.Dom;
using UnityEngine;

namespace CaltaTix.Legion.Tools
{
    public class WeaponBalanceItem
    {
        private WeaponTemplate _weapon;
        private float _resultFireIntervalSeconds;
        private float _resultAccuracyModifier;

        public WeaponBalanceItem(WeaponTemplate weapon, Sprite icon)
        {
            _weapon = weapon;
            Icon = icon;
        }

        public string Name
        {
            get { return _weapon.Name; }
        }

        public string Level
        {
            get { return _weapon.Level.ToString(); }
        }

        public Sprite Icon { get; private set; }

        public float KillTimeSeconds { get; private set; }

        public int KillShotCount { get; private set; }

        public float ProbableDamageOnDistance { get; private set; }

        public float MaxDps { get; private set; }

        public float AlphaDamage { get; private set; }

        public float ShotsPerMin { get; private set; }

        public float SpreadAngle { get; private set; }

        public float Probability { get; private set; }

        public void SetParameters(float distance, float armorValue, bool isAiming, GadgetBoost boost)
        {
            // Gadget bonuses apply only when the weapon lists at least one allowed gadget.
            bool useGadgets = _weapon.AllowedGatgets.Count != 0;

            float recoveryPeriodSeconds = (float)_weapon.AccuracyRestoreSeconds;

            float damageArmorModifier = 1f - armorValue / 100;
            // Damage at distance times FireCount, reduced by armor; e.g. 30 damage, count 1 and
            // 25% armor give 30 * 0.75 = 22.5.
            AlphaDamage = CalculateDamageFromDistance(distance, _weapon) * (int)_weapon.FireCount * damageArmorModifier;
            if (useGadgets)
            {
                AlphaDamage *= boost.DamageModifier;
            }

            _resultFireIntervalSeconds = (float)_weapon.RateOfFire;
            if (useGadgets)
            {
                // RateOfFire is used as seconds between shots, so the bonus divides it: 0.1 s with
                // +25% becomes 0.08 s, or 750 shots per minute.
                _resultFireIntervalSeconds /= boost.FireRateModifier;
            }

            ShotsPerMin = 60f / _resultFireIntervalSeconds;
            MaxDps = 1f / _resultFireIntervalSeconds * AlphaDamage;

            _resultAccuracyModifier = 1f;
            if (useGadgets)
            {
                _resultAccuracyModifier *= boost.AccuracyModifier;
            }

            if (isAiming)
            {
                _resultAccuracyModifier *= _weapon.ZoomDispersionFactor;
            }

            float totalHp = 0f;
            float totalProbability = 0f;
            float totalAngle = 0f;
            int shotCount = 0;

            // Fires virtual shots until 100 hp of expected damage is dealt; with no damage per shot
            // it stops after one shot, and zero hit chance never ends this loop.
            while (totalHp < 100f && (shotCount == 0 || AlphaDamage > 0f))
            {
                float angle = CalculateCurrentAngle(shotCount);
                float probability = CalculateProbability(distance, angle);

                totalProbability += probability;
                totalAngle += angle;
                shotCount++;
                totalHp += AlphaDamage * probability;
            }

            Probability = totalProbability / shotCount;
            SpreadAngle = totalAngle / shotCount;
            // The first shot lands at time zero, so n shots take n-1 intervals; e.g. 4 shots at
            // 0.1 s give 0.3 s.
            KillTimeSeconds = _resultFireIntervalSeconds * (shotCount - 1);

            // A one-shot kill has zero time, so the rate falls back to peak DPS scaled by the
            // average hit chance.
            ProbableDamageOnDistance = KillTimeSeconds > 0
                ? totalHp / shotCount / _resultFireIntervalSeconds
                : MaxDps * Probability;

            KillShotCount = shotCount;
        }

        /// <summary>
        /// Full damage below Optimal, MinimalDamage beyond Optimal+Faloff, linear in between with
        /// the fraction truncated; e.g. optimal 20, faloff 10, damage 40, minimum 20 at distance 25
        /// give 20 + (int)(20 * 0.5) = 30.
        /// </summary>
        private int CalculateDamageFromDistance(float distance, WeaponTemplate template)
        {
            float optimal = (float)template.Optimal;
            float faloff = (float)template.Faloff;
            int minimalDamage = (int)template.MinimalDamage;
            int damage = (int)template.Damage;

            if (distance > optimal + faloff)
            {
                return minimalDamage;
            }

            if (distance < optimal)
            {
                return damage;
            }

            float distanceOffset = distance - optimal;
            float damageAmount = 1f - distanceOffset / faloff;
            int resultDamage = minimalDamage + (int)((damage - minimalDamage) * damageAmount);
            return resultDamage;
        }

        private float CalculateProbability(float distance, float angle)
        {
            float dispersionProbabilityFunction = _weapon.DispersionProbabilityFunction;
            // Cone radius at the target from the half-angle; e.g. 4 degrees at 10 gives 10 *
            // tan(2°), about 0.35.
            float aimingSphereRadius = distance * Mathf.Tan(Mathf.Deg2Rad * (angle / 2f));
            float sphereSurfaceArea = Mathf.PI * aimingSphereRadius * aimingSphereRadius;
            float hittingRadius = 0.3f;
            // At distance zero the area is zero and the ratio infinite, so the cap at 1 makes it a
            // sure hit; the result is then raised to 1 over DispersionProbabilityFunction.
            float hittingArea = hittingRadius / sphereSurfaceArea;
            if (hittingArea > 1f)
            {
                hittingArea = 1f;
            }

            hittingArea = Mathf.Pow(hittingArea, 1f / dispersionProbabilityFunction);
            return hittingArea;
        }

        private float CalculateCurrentAngle(int shotNumber)
        {
            float fireInterval = _resultFireIntervalSeconds;
            float recoilFactor = (float)_weapon.RecoilAccuracyReduction;
            // Recoil per shot minus accuracy regained in one interval; when recovery matches or
            // beats recoil, recovery is dropped from the cap.
            float recoveryFactor = _weapon.AccuracyRestorePerSecond * fireInterval;
            float residualFactor = recoilFactor - recoveryFactor;

            if (residualFactor <= 0)
            {
                recoveryFactor = 0;
            }

            float maxFactor = 1f - recoveryFactor;

            // The factor grows with shot number up to 1 minus recovery, then eases through 1 -
            // sqrt(1 - f): f = 0.75 gives 0.5, halfway from first-shot to sustained dispersion; a
            // negative factor is clamped to 0 by Mathf.Lerp.
            float currentFactor = residualFactor * shotNumber;
            if (currentFactor > maxFactor)
            {
                currentFactor = maxFactor;
            }

            currentFactor = 1f - Mathf.Pow(1 - currentFactor, 0.5f);
            float resultAngle = Mathf.Lerp((float)_weapon.FirstShotDispersion,
                (float)_weapon.FireDispersion, currentFactor);

            // Gadget and aiming multipliers scale the final angle.
            resultAngle *= _resultAccuracyModifier;
            return resultAngle;
        }
    }
}
