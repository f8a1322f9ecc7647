using System;
using CaltaTix.Legion.Gatgets;
using CaltaTix.Legion.Network;
using UnityEngine;

namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// Static gadget definition. The factors multiply the weapon's stats (1 leaves a stat as it
    /// is); the prefab and its settings are loaded from Resources/Gadgets/Name on first use.
    /// </summary>
    [Serializable]
    public class GadgetTemplate
    {
        private GameObject _prefab;
        private GatgetSettings _viewSettings;

        [JsonFieldName(Name = "id")]
        public int Id { get; private set; }

        [JsonFieldName(Name = "name")]
        public string Name { get; private set; }

        [JsonFieldName(Name = "gadget_type")]
        public GadgetSlot Slot { get; private set; }

        [JsonFieldName(Name = "status")]
        public WeaponStatus Status { get; private set; }

        /// <summary>
        /// A stub stands for an empty slot: installing it removes the gadget in that slot.
        /// </summary>
        [JsonFieldName(Name = "empty_stub")]
        public bool IsEmptyStub { get; private set; }

        [JsonFieldName(Name = "default")]
        public bool HaveByDefault { get; private set; }

        [JsonFieldName(Name = "accuracy_factor")]
        public float AccuracyFactor { get; private set; }

        [JsonFieldName(Name = "dps_factor")]
        public float DpsFactor { get; private set; }

        [JsonFieldName(Name = "fire_power_factor")]
        public float FirePowerFactor { get; private set; }

        [JsonFieldName(Name = "firing_rate_factor")]
        public float RateOfFireFactor { get; private set; }

        /// <summary>
        /// Magazine capacity multiplier of a cage gadget.
        /// </summary>
        [JsonFieldName(Name = "ammo_multiply")]
        public float AmmoMultiply { get; private set; }

        /// <summary>
        /// Null when the gadget has no model, as an empty stub.
        /// </summary>
        public GameObject Prefab
        {
            get
            {
                if (_prefab == null)
                {
                    _prefab = Resources.Load<GameObject>("Gadgets/" + Name);
                }
                return _prefab;
            }
        }

        public GatgetSettings ViewSettings
        {
            get
            {
                if (_viewSettings == null)
                {
                    _viewSettings = Resources.Load<GatgetSettings>("Gadgets/" + Name);
                }
                if (_viewSettings == null)
                {
                    throw new InvalidOperationException("No view settings found for gadget " + Name);
                }
                return _viewSettings;
            }
        }

        /// <summary>
        /// The low-poly model shown on third-person weapons.
        /// </summary>
        public GameObject LoadLowpolyPrefab()
        {
            return ViewSettings.ThirdPersonPrefab;
        }
    }
}
