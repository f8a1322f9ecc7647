/*
 * Holds one weapon's definition as read from JSON, with each member tied to its JSON key by a
 * JsonFieldName attribute. The properties have private setters, so other code can read them but
 * cannot assign them; Bonus is a plain public field instead. Combat numbers such as damage, fire
 * rate, ammunition and distances use ObscuredInt or ObscuredFloat, which keep the value disguised
 * in memory and turn back into plain numbers when cast. The two computed properties use these
 * casts to derive a magazine count and an accuracy recovery rate.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom 
{
    public class WeaponTemplate
    {
        [JsonFieldName(Name = "id")]
        public int Id { get; private set; }

        [JsonFieldName(Name = "name")]
        public string Name { get; private set; }

        /// <summary>
        /// A list of int ids read from allowed_gadgets; the property keeps its own spelling,
        /// AllowedGatgets, and any code that uses it must match that spelling.
        /// </summary>
        [JsonFieldName(Name = "allowed_gadgets")]
        public List<int> AllowedGatgets { get; private set; }

        [JsonFieldName(Name = "allowed_camouflage")]
        public List<int> AllowedCamouflages { get; private set; }

        [JsonFieldName(Name = "equip_type")]
        public WeaponSlot Slot { get; private set; }

        [JsonFieldName(Name = "weapon_category")]
        public WeaponCategory Category { get; private set; }

        [JsonFieldName(Name = "weapon_status")]
        public WeaponStatus Status { get; private set; }

        [JsonFieldName(Name = "default")]
        public bool IsDefault { get; private set; }

        [JsonFieldName(Name = "durability_kill")]
        public float DurabilityKill { get; private set; }

        [JsonFieldName(Name = "firing_rate")]
        public ObscuredFloat RateOfFire { get; private set; }

        [JsonFieldName(Name = "model_name")]
        public string ModelName { get; private set; }

        [JsonFieldName(Name = "magazine_capacity")]
        public ObscuredInt MagazineCapacity { get; private set; }

        /// <summary>
        /// The JSON key is magazine_count, but TotalMagazineNumber treats this value as a bullet
        /// total and divides it by MagazineCapacity.
        /// </summary>
        [JsonFieldName(Name = "magazine_count")]
        public ObscuredInt ReserveBulletCount { get; private set; }

        /// <summary>
        /// Both obscured values are cast to int and divided as integers. A reserve of 90 with
        /// capacity 30 gives 3, and a reserve of 100 also gives 3 because the remainder is dropped.
        /// A capacity of 0 throws DivideByZeroException.
        /// </summary>
        public int TotalMagazineNumber { get { return (int)ReserveBulletCount / (int)MagazineCapacity; } }

        [JsonFieldName(Name = "damage")]
        public ObscuredInt Damage { get; private set; }

        [JsonFieldName(Name = "minimal_damage")]
        public ObscuredInt MinimalDamage { get; private set; }

        /// <summary>
        /// ZoomDispersionFactor, RunDispersionFactor and the other plain floats are not obscured,
        /// unlike the base FireDispersion and FirstShotDispersion values.
        /// </summary>
        [JsonFieldName(Name = "zoom_dispersion_factor")]
        public float ZoomDispersionFactor { get; private set; }

        /// <summary>
        /// This is a field rather than a property, so any code holding the template can replace it.
        /// </summary>
        [JsonFieldName(Name = "bonus")]
        public Bonus Bonus;

        [JsonFieldName(Name = "sell_type")]
        public SellType SellType { get; private set; }

        [JsonFieldName(Name = "handhold")]
        public WeaponGrip Grip { get; private set; }

        [JsonFieldName(Name = "aiming_time_seconds")]
        public ObscuredFloat AimingSeconds { get; private set; }
        
        [JsonFieldName(Name = "shooting_distance")]
        public ObscuredFloat Distance { get; private set; }
        
        [JsonFieldName(Name = "optimal_distance")]
        public ObscuredFloat Optimal { get; private set; }
        
        [JsonFieldName(Name = "falloff_distance")]
        public ObscuredFloat Faloff { get; private set; }
        
        [JsonFieldName(Name = "fire_dispersion")]
        public ObscuredFloat FireDispersion { get; private set; }
        
        [JsonFieldName(Name = "first_shot_dispersion")]
        public ObscuredFloat FirstShotDispersion { get; private set; }

        [JsonFieldName(Name = "recoil_accuracy_reduction")]
        public ObscuredFloat RecoilAccuracyReduction { get; private set; }
        
        [JsonFieldName(Name = "accuracy_rest_sec")]
        public ObscuredFloat AccuracyRestoreSeconds { get; private set; }

        /// <summary>
        /// The reciprocal of AccuracyRestoreSeconds, computed in float: 0.5 s gives 2 per second
        /// and 4 s gives 0.25. A value of 0 gives positive infinity rather than an exception.
        /// </summary>
        public float AccuracyRestorePerSecond
        {
            get { return 1f / (float)AccuracyRestoreSeconds; }
        }
        
        [JsonFieldName(Name = "fire_count")]
        public ObscuredInt FireCount { get; private set; }
        
        [JsonFieldName(Name = "zoom_fov")]
        public float ZoomFov { get; private set; }

        [JsonFieldName(Name = "snapping")]
        public float Snapping { get; private set; }

        [JsonFieldName(Name = "slowdown")]
        public float Slowdown { get; private set; }

        /// <summary>
        /// The display values are stored separately from the combat numbers and are not derived
        /// from them anywhere in this class.
        /// </summary>
        [JsonFieldName(Name = "weapon_display_rating")]
        public int DisplayRating { get; private set; }

        [JsonFieldName(Name = "weapon_display_power")]
        public float DisplayPower { get; private set; }

        [JsonFieldName(Name = "weapon_display_accuracy")]
        public float DisplayAccuracy { get; private set; }
        
        [JsonFieldName(Name = "weapon_display_firing_rate")]
        public float DisplayRateOfFire { get; private set; }
        
        [JsonFieldName(Name = "is_sight_customizable")]
        public bool IsSightCustomizable { get; private set; }
        
        [JsonFieldName(Name = "is_muzzle_customizable")]
        public bool IsMuzzleCustomizable { get; private set; }

        [JsonFieldName(Name = "is_grip_customizable")]
        public bool IsGripCustomizable { get; private set; }

        [JsonFieldName(Name = "is_cage_customizable")]
        public bool IsCageCustomizable { get; private set; }

        [JsonFieldName(Name = "is_camo_customizable")]
        public bool IsCamouflageCustomizable { get; private set; }

        [JsonFieldName(Name = "is_only_in_editor")]
        public bool IsOnlyInEditor { get; private set; }

        [JsonFieldName(Name = "is_breakable")]
        public bool IsBreakable { get; private set; }

        [JsonFieldName(Name = "run_dispersion_factor")]
        public float RunDispersionFactor { get; private set; }

        [JsonFieldName(Name = "required_level")]
        public ObscuredInt Level { get; private set; }

        [JsonFieldName(Name = "included_gadgets")]
        public List<int> IncludedGadgets { get; private set; }

        [JsonFieldName(Name = "included_camouflage")]
        public List<int> IncludedCamouflages { get; private set; }

        [JsonFieldName(Name = "inventory_priority")]
        public int InventoryPriority { get; private set; }

        [JsonFieldName(Name = "dispersion_probability_func")]
        public float DispersionProbabilityFunction { get; private set; }
        
    }
}
