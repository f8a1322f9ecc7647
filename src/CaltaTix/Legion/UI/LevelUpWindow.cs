/*
 * Shows a level-up window that lists everything a newly reached level grants, one row per item.
 * SetData looks up the level's rewards and finds at most one unlocked weapon, armor and game mode
 * each, then sizes the rows container to that total. It fills the rows in order through a shared
 * cursor. OnClose uses two PlayerPrefs keys to step through several pending levels one close at a
 * time, and hides the window when none are left.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;
using CaltaTix.Legion.Quark;

namespace CaltaTix.Legion.UI
{
    /// <summary>
    /// One row of the level-up list: a caption, a description and an icon, filled by exactly one of
    /// its four Set methods.
    /// </summary>
    public class LevelUpRewardElement : LegionBehaviour
    {
        // Set from Editor
        public Sprite _beginnerMatchIcon;
        public Sprite _deathMatchIcon;
        public Sprite _teamDeathMatchIcon;
        public Sprite _teamSquadIcon;
        public Sprite _hardcoreSquadIcon;
        // Set from Editor
        public Image _image;
        public Text _topTextField;
        public Text _textField;

        private void Awake()
        {
        }


        public void SetReward(UserReward reward)
        {
            _topTextField.text = ScriptLocalization.Get("LevelUpReward");
            // Both the icon and the text are resolved by UiResources from the reward together with
            // CoreModel and ViewSettings.
            _image.sprite = UiResources.GetRewardIcon(reward, CoreModel, ViewSettings);
            _textField.text = UiResources.GetRewardPresentationString(reward, CoreModel, ViewSettings);
        }

        public void SetWeaponUnlock(WeaponTemplate weapon)
        {
            _topTextField.text = ScriptLocalization.Get("LevelUpShopUnlock");
            _textField.text = ScriptLocalization.Get("LevelUpNewWeapon");
            _image.sprite = ViewSettings.GetWeaponViewDataById(weapon.Id).WeaponShopSprite;
        }

        public void SetArmorUnlock(ArmorTemplate armor)
        {
            _topTextField.text = ScriptLocalization.Get("LevelUpShopUnlock");
            _textField.text = ScriptLocalization.Get("LevelUpNewArmor");
            _image.sprite = ViewSettings.GetArmorViewDataById(armor.Id).ViewSettings.WeaponShopSprite;
        }

        public void SetGameModeUnlock(GameModeSettings gameMode)
        {
            _topTextField.text = ScriptLocalization.Get("LevelUpGameModeUnlock");
            QuarkRoomType room = gameMode.GameMode;
            _textField.text = UiResources.GetGameLocalizedModeName(gameMode.GameMode);
            // Room types other than the five listed leave icon null, and the image then gets no
            // sprite.
            Sprite icon = null;

            if (room == QuarkRoomType.BeginnerTdm)
            {
                icon = _beginnerMatchIcon;
            }
            else if (room == QuarkRoomType.DeathMatch)
            {
                icon = _deathMatchIcon;
            }
            else if (room == QuarkRoomType.HardcoreSquad)
            {
                icon = _hardcoreSquadIcon;
            }
            else if (room == QuarkRoomType.TeamDeathMatch)
            {
                icon = _teamDeathMatchIcon;
            }
            else if (room == QuarkRoomType.TeamSquad)
            {
                icon = _teamSquadIcon;
            }

            _image.sprite = icon;
        }
    }

    /// <summary>
    /// _elementIndex is the cursor into the container's children; SetData resets it and
    /// GetNextElement advances it.
    /// </summary>
    public class LevelUpWindow : LegionBehaviour
    {
        public Text _level;
        public Image _rankIcon;
        public Transform _rewardsContainer;
        public GameObject _defaultRewardElement;

        private PlayerLevel _levelData;
        private int _newLevel;
        private int _elementIndex;
        public AudioClip _levelUpPanel;

        /// <summary>
        /// newLevel is 1-based: level 5 reads Levels[4], and a value of 0 or less makes the index
        /// negative.
        /// </summary>
        public void SetData(int newLevel)
        {
            _elementIndex = 0;
            _newLevel = newLevel;
            _levelData = CoreModel.StaticGameData.Levels[_newLevel - 1];
            List<UserReward> rewards = _levelData.Rewards;
            _level.text = newLevel.ToString();
            _rankIcon.sprite = Utilities.GetRankIco(newLevel);

            // The row count is the rewards plus one per unlock found. For example, 2 rewards plus
            // a weapon and a game mode give 4 rows.
            int totalRewardElementsCount = rewards.Count;

            GameModeSettings gameMode;
            WeaponTemplate weapon;
            ArmorTemplate armor;
            // These lookups read _newLevel, so they must run after it is assigned above.
            var hasGameMode = TryGetUnlockedGameMode(out gameMode);
            var hasWeapon = TryGetUnlockedWeapon(out weapon);
            var hasArmor = TryGetUnlockedArmor(out armor);
            if (hasGameMode)
            {
                ++totalRewardElementsCount;
            }

            if (hasWeapon)
            {
                ++totalRewardElementsCount;
            }

            if (hasArmor)
            {
                ++totalRewardElementsCount;
            }

            // The fills below need at least this many children under the container, or
            // GetNextElement throws.
            GameObjectUtils.SetListElementCount(totalRewardElementsCount, _rewardsContainer, _defaultRewardElement);

            // Rows are filled in a fixed order: weapon, then armor, then game mode, then the
            // level's rewards.
            if (hasWeapon)
            {
                GetNextElement().SetWeaponUnlock(weapon);
            }

            if (hasArmor)
            {
                GetNextElement().SetArmorUnlock(armor);
            }

            if (hasGameMode)
            {
                GetNextElement().SetGameModeUnlock(gameMode);
            }

            for (int i = 0; i < rewards.Count; ++i)
            {
                GetNextElement().SetReward(rewards[i]);
            }
            // The sound plays at the main camera's transform, and only when a clip is assigned.
            if (_levelUpPanel != null)
                PW_AudioSys.instance.Play(_levelUpPanel, Camera.main.transform, 1, 1, true);
        }

        /// <summary>
        /// Returns the LevelUpRewardElement on the child at the cursor and advances the cursor. It
        /// throws once every child has been used, and yields null for a child that lacks the
        /// component.
        /// </summary>
        private LevelUpRewardElement GetNextElement()
        {
            if (_elementIndex >= _rewardsContainer.childCount)
            {
                throw new System.IndexOutOfRangeException("element index is out of range");
            }

            LevelUpRewardElement element = _rewardsContainer.GetChild(_elementIndex).GetComponent<LevelUpRewardElement>();
            ++_elementIndex;
            return element;
        }

        /// <summary>
        /// Returns the first game mode in list order whose LevelRequirement equals _newLevel. Later
        /// matches are ignored.
        /// </summary>
        public bool TryGetUnlockedGameMode(out GameModeSettings gameMode)
        {
            List<GameModeSettings> templates = CoreModel.StaticGameData.GameModesSettings;
            for (int i = 0, count = templates.Count; i < count; ++i)
            {
                GameModeSettings template = templates[i];
                if (template.LevelRequirement == _newLevel)
                {
                    gameMode = template;
                    return true;
                }
            }

            gameMode = null;
            return false;
        }

        /// <summary>
        /// Among the weapons whose Level equals _newLevel, picks the one with the highest
        /// InventoryPriority. The comparison is strict, so on a tie the first one met in Values
        /// order wins.
        /// </summary>
        public bool TryGetUnlockedWeapon(out WeaponTemplate weapon)
        {
            weapon = null;
            List<WeaponTemplate> templates = CoreModel.StaticGameData.WeaponTemplates.Values.ToList();
            int maxPriority = int.MinValue;
            int count = templates.Count;
            for (int i = 0; i < count; ++i)
            {
                WeaponTemplate template = templates[i];
                if (template.Level == _newLevel && template.InventoryPriority > maxPriority)
                {
                    weapon = template;
                    maxPriority = template.InventoryPriority;
                }

            }

            return weapon != null;
        }

        /// <summary>
        /// No priority is used here: every match overwrites the last, so the last matching armor in
        /// Values order is returned.
        /// </summary>
        public bool TryGetUnlockedArmor(out ArmorTemplate armor)
        {
            armor = null;
            List<ArmorTemplate> templates = CoreModel.StaticGameData.ArmorTemplates.Values.ToList();
            int count = templates.Count;
            for (int i = 0; i < count; ++i)
            {
                ArmorTemplate template = templates[i];
                if (template.RequiredLevel == _newLevel)
                {
                    armor = template;
                }

            }

            return armor != null;
        }

        /// <summary>
        /// LEVEL_UPD_BEGIN_STORAGE_LEY holds the target level and LEVEL_UPDATED_STORAGE_LEY the
        /// last level shown. Example with target 7 and shown 5: a close shows 6; the next close
        /// shows 7 and deletes the target key; the close after that hides the window and clears
        /// both keys.
        /// </summary>
        public void OnClose()
        {
            const string LEVEL_UPD_BEGIN_STORAGE_LEY = "LEVEL_UPD_BEGIN_STORAGE_LEY";
            const string LEVEL_UPDATED_STORAGE_LEY = "LEVEL_UPDATED_STORAGE_LEY";

            if (PlayerPrefs.HasKey(LEVEL_UPD_BEGIN_STORAGE_LEY))
            {
                int countLevelUpReward = PlayerPrefs.GetInt(LEVEL_UPD_BEGIN_STORAGE_LEY);
                // PlayerPrefs.GetInt returns 0 for a missing key, so with no stored level shown
                // the next level is 1.
                int curLevel = PlayerPrefs.GetInt(LEVEL_UPDATED_STORAGE_LEY);
                int nextLevel = curLevel + 1;

                if (countLevelUpReward == nextLevel)
                {
                    PlayerPrefs.DeleteKey(LEVEL_UPD_BEGIN_STORAGE_LEY);
                }

                SetData(nextLevel);
                PlayerPrefs.SetInt(LEVEL_UPDATED_STORAGE_LEY, nextLevel);
            }
            else
            {
                gameObject.SetActive(false);
                PlayerPrefs.DeleteKey(LEVEL_UPDATED_STORAGE_LEY);
                PlayerPrefs.DeleteKey(LEVEL_UPD_BEGIN_STORAGE_LEY);
            }
        }
    }
}
