using CaltaTix.Legion.Dom;
using UnityEngine;

namespace CaltaTix.Legion
{
    /// <summary>
    /// The local player's state in battle: health, armor and medkits of the current life, and the
    /// kit chosen for it. Reset starts a new life.
    /// </summary>
    public class PlayerActionParameters
    {
        public const int MAX_HEALTH = 100;

        private readonly Model _model;
        private readonly StaticGameData _gameData;
        private int _kitIndex;
        private float _armorResist;

        public PlayerActionParameters(Model model, StaticGameData gameData)
        {
            _model = model;
            _gameData = gameData;
            Health = MAX_HEALTH;
        }

        public int Health { get; private set; }

        public int Armor { get; private set; }

        public int MedkitCount { get; private set; }

        public bool IsDead
        {
            get { return Health <= 0; }
        }

        /// <summary>
        /// The profile kit chosen with SetKit, the first one by default.
        /// </summary>
        public Kit CurrentKit { get; private set; }

        public bool HasGrenade
        {
            get { return CurrentKit != null && CurrentKit.ContainsSlot(WeaponSlot.Throwable); }
        }

        public WeaponTemplate CurrentGrenade
        {
            get { return GameData.GetWeapon(CurrentKit.GetIdAt(WeaponSlot.Throwable)); }
        }

        public bool HasMedkit
        {
            get { return CurrentKit != null && CurrentKit.ContainsSlot(WeaponSlot.Medkit); }
        }

        public ItemTemplate CurrentMedkit
        {
            get { return GameData.GetItem(CurrentKit.GetIdAt(WeaponSlot.Medkit)); }
        }

        /// <summary>
        /// The static data given at creation, or the model's when it was not loaded yet then.
        /// </summary>
        private StaticGameData GameData
        {
            get { return _gameData ?? _model.StaticGameData; }
        }

        public void SetKit(int kitIndex)
        {
            _kitIndex = kitIndex;
            UpdateKit();
        }

        /// <summary>
        /// Starts a new life: full health, the equipped armor's durability and the medkits the
        /// profile holds for the kit.
        /// </summary>
        public void Reset()
        {
            UpdateKit();
            Health = MAX_HEALTH;

            var profile = _model.Profile;
            Armor = 0;
            _armorResist = 0f;
            if (profile.HasArmor())
            {
                var armor = GameData.GetArmorTemplate(profile.EquippedArmor.Id);
                Armor = armor.Durability;
                _armorResist = armor.Resist;
            }

            MedkitCount = 0;
            if (HasMedkit)
            {
                var medkit = profile.GetItemProfile(CurrentKit.GetIdAt(WeaponSlot.Medkit), WeaponSlot.Medkit);
                MedkitCount = medkit != null ? medkit.Count : 0;
            }
        }

        /// <summary>
        /// Armor takes its resist percentage of the damage while it lasts; health takes the rest.
        /// The weapon is null when its template is unknown.
        /// </summary>
        public void TakeDamage(int damage, WeaponTemplate weapon)
        {
            if (Armor > 0)
            {
                int absorbed = Mathf.Min(Armor, Mathf.RoundToInt(damage * _armorResist / 100f));
                Armor -= absorbed;
                damage -= absorbed;
            }
            Health = Mathf.Max(0, Health - damage);
        }

        public void Healing(int amount)
        {
            Health = Mathf.Min(MAX_HEALTH, Health + amount);
        }

        public bool HealthIsMaximum()
        {
            return Health >= MAX_HEALTH;
        }

        public void SpendMedkit(int count)
        {
            MedkitCount = Mathf.Max(0, MedkitCount - count);
        }

        /// <summary>
        /// Called every frame by the model; follows the chosen kit when the server sends new kits.
        /// </summary>
        public void Update()
        {
            UpdateKit();
        }

        private void UpdateKit()
        {
            var profile = _model.Profile;
            if (profile == null || profile.KitList == null)
            {
                return;
            }
            if (!profile.HaveKit(_kitIndex))
            {
                _kitIndex = 0;
            }
            CurrentKit = profile.HaveKit(_kitIndex) ? profile.GetKitAt(_kitIndex) : null;
        }
    }
}
