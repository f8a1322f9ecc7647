/*
 * Holds the static game data: templates for gadgets, items, weapons, camouflages, chests, armor,
 * personal customization and maps, plus game mode settings, levels and item packs, each tagged
 * with its JSON key. Lookups by id use ContainsKey and throw InvalidOperationException when the id
 * is missing, so callers who can't be sure of an id should test first with the Contain methods.
 * Lookups by name or by room type scan in order and return the first match or throw.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion.Quark;
using CaltaTix.Legion.Network;

namespace CaltaTix.Legion.Dom
{
    [Serializable]
    public class StaticGameData
    {
        public StaticGameData()
        {
        }

        [JsonFieldName("gadgets")]
        public Dictionary<int, GadgetTemplate> GadgetTemplates { get; private set; }

        [JsonFieldName("item")]
        public Dictionary<int, ItemTemplate> ItemTemplates { get; private set; }

        [JsonFieldName("weapons")]
        public Dictionary<int, WeaponTemplate> WeaponTemplates { get; private set; }

        [JsonFieldName("camouflage")]
        public Dictionary<int, CamouflageTemplate> CamouflageTemplates { get; private set; }

        [JsonFieldName("chests")]
        public Dictionary<int, ChestTemplate> ChestTemplates { get; private set; }

        [JsonFieldName("armor")]
        public Dictionary<int, ArmorTemplate> ArmorTemplates { get; private set; }

        [JsonFieldName("customize_items")]
        public Dictionary<int, PersonCustomizeTemplate> PersonCustomizeTemplates { get; private set; }

        [JsonFieldName("maps")]
        public Dictionary<int, Map> MapTemplates { get; private set; }

        [JsonFieldName("game_types")]
        public List<GameModeSettings> GameModesSettings { get; private set; }

        [JsonFieldName("levels")]
        public List<PlayerLevel> Levels { get; private set; }

        /// <summary>
        /// Optional, so it may be absent; no method here reads it.
        /// </summary>
        [JsonFieldName("item_packs", IsOptional = true)]
        public List<ItemPack> ItemPacks { get; private set; }

        /// <summary>
        /// ContainsKey followed by the indexer hashes the key twice; the message carries the
        /// missing id.
        /// </summary>
        public GadgetTemplate GetGadget(int id)
        {
            if (GadgetTemplates.ContainsKey(id)) return GadgetTemplates[id];
            throw new InvalidOperationException(string.Format("No gadget with id={0} found", id));
        }

        /// <summary>
        /// Compares Name exactly, so case matters, and returns the first gadget in the dictionary's
        /// enumeration order when names repeat.
        /// </summary>
        public GadgetTemplate GetGadget(string name)
        {
            foreach (var info in GadgetTemplates.Values)
            {
                if (info.Name == name)
                {
                    return info;
                }
            }
            throw new InvalidOperationException(string.Format("No gadget with name={0} found", name));
        }

        public PersonCustomizeTemplate GetPersonalItem(int id)
        {
            if (PersonCustomizeTemplates.ContainsKey(id)) return PersonCustomizeTemplates[id];
            // The message says "weapon" although the lookup is over personal customization
            // templates.
            throw new InvalidOperationException(string.Format("No weapon with id={0} found.", id));
        }

        public WeaponTemplate GetWeapon(int id)
        {
            if (WeaponTemplates.ContainsKey(id)) return WeaponTemplates[id];
            throw new InvalidOperationException(string.Format("No weapon with id={0} found.", id));
        }

        /// <summary>
        /// Matches against ModelName, not a display name.
        /// </summary>
        public WeaponTemplate GetWeapon(string name)
        {
            foreach (var weapon in WeaponTemplates.Values)
            {
                if (weapon.ModelName == name)
                {
                    return weapon;
                }
            }
            throw new InvalidOperationException(string.Format("No weapon with name={0} found.", name));
        }

        public ChestTemplate GetChest(int id)
        {
            if (ChestTemplates.ContainsKey(id)) return ChestTemplates[id];
            throw new InvalidOperationException(string.Format("No chest with id={0} found.", id));
        }

        /// <summary>
        /// These three give a bool instead of throwing and can guard the matching getters.
        /// </summary>
        public bool ContainWeapon(int id)
        {
            return WeaponTemplates.ContainsKey(id);
        }

        public bool ContainItem(int id)
        {
            return ItemTemplates.ContainsKey(id);
        }

        public bool ContainArmor(int id)
        {
            return ArmorTemplates.ContainsKey(id);
        }

        public CamouflageTemplate GetCamouflage(int id)
        {
            // -1 means "no camouflage" and maps to CamouflageTemplate.Default without touching the
            // dictionary; any other id missing from it throws.
            if (id == -1) return CamouflageTemplate.Default;
            if (CamouflageTemplates.ContainsKey(id)) return CamouflageTemplates[id];
            throw new InvalidOperationException(string.Format("No camouflage with id={0} found.", id));
        }

        public ArmorTemplate GetArmorTemplate(int id)
        {
            if (ArmorTemplates.ContainsKey(id)) return ArmorTemplates[id];
            throw new InvalidOperationException(Utilities.Format("No armor with id={0} found.", id));
        }

        public Map GetMapTemplate(int id)
        {
            if (MapTemplates.ContainsKey(id)) return MapTemplates[id];
            throw new InvalidOperationException(Utilities.Format("No map with id={0} found.", id));
        }

        public ItemTemplate GetItem(int id)
        {
            if (ItemTemplates.ContainsKey(id)) return ItemTemplates[id];
            throw new InvalidOperationException(Utilities.Format("No item with id={0} found.", id));
        }

        /// <summary>
        /// Training rooms need level 0 whatever the settings list says. Other room types take
        /// LevelRequirement from the first settings entry with that GameMode, and throw if none
        /// exists.
        /// </summary>
        public int GetLevelRequirementOf(QuarkRoomType roomType)
        {
            // If game is training - no restriction for this level
            if (roomType == QuarkRoomType.Training)
            {
                return 0;
            }

            for (int i = 0; i < GameModesSettings.Count; i++)
            {
                var settings = GameModesSettings[i];
                if (settings.GameMode == roomType)
                    return settings.LevelRequirement;
            }
            throw new InvalidOperationException("No settings found for game type = "+ roomType);
        }

        /// <summary>
        /// Same scan as GetLevelRequirementOf, without the training shortcut, so Training needs its
        /// own entry in GameModesSettings here.
        /// </summary>
        public GameModeSettings GetGameMode(QuarkRoomType roomType)
        {
            for (int i = 0; i < GameModesSettings.Count; i++)
            {
                var settings = GameModesSettings[i];
                if (settings.GameMode == roomType)
                    return settings;
            }
            throw new InvalidOperationException("Can not find game mode " + roomType);
        }
    }
}
