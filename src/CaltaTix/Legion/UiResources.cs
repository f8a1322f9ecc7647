using System.Globalization;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using CaltaTix.Legion.UI;
using I2.Loc;
using UnityEngine;

namespace CaltaTix.Legion
{
    /// <summary>
    /// Texts and icons shared by the menu and battle screens: how a reward is named and drawn,
    /// the localized name of a game mode, and how a player id is written.
    /// </summary>
    public static class UiResources
    {
        /// <summary>
        /// The reward's icon: a currency pile for money, the shop sprite of a weapon, item, armor
        /// or helmet, the chest's or premium's picture; null for experience or an unknown id.
        /// </summary>
        public static Sprite GetRewardIcon(UserReward reward, Model model, ViewData viewData)
        {
            switch (reward.RewardType)
            {
                case UserRewardType.Soft:
                    return Utilities.GetCurrencyIconAsMoneyCount(reward.Value, ShopCurrency.Soft);
                case UserRewardType.Hard:
                    return Utilities.GetCurrencyIconAsMoneyCount(reward.Value, ShopCurrency.Hard);
                case UserRewardType.Premium:
                    return Resources.Load<Sprite>("Premium/PremiumIco");
                case UserRewardType.Grenade:
                case UserRewardType.UserWeapon:
                case UserRewardType.RentWeapon:
                    WeaponViewSettings weaponView = viewData.GetWeaponViewDataById(reward.Value);
                    return weaponView != null ? weaponView.WeaponShopSprite : null;
                case UserRewardType.Item:
                    ItemViewData itemView = viewData.GetItemViewDataById(reward.Value);
                    return itemView != null && itemView.ViewSettings != null ? itemView.ViewSettings.WeaponShopSprite : null;
                case UserRewardType.Armor:
                    ArmorViewData armorView = viewData.GetArmorViewDataById(reward.Value);
                    return armorView != null && armorView.ViewSettings != null ? armorView.ViewSettings.WeaponShopSprite : null;
                case UserRewardType.CustomizeItem:
                    PersonalViewData personalView = viewData.GetPersonalViewDataById(reward.Value);
                    return personalView != null && personalView.ViewSettings != null ? personalView.ViewSettings.WeaponShopSprite : null;
                case UserRewardType.Chest:
                    return Resources.Load<Sprite>("Chest/" + model.StaticGameData.GetChest(reward.Value).Name);
                default:
                    return null;
            }
        }

        /// <summary>
        /// One line naming the reward: an amount with its unit for money and experience, premium
        /// with its time, the localized name of a weapon, item, armor, helmet or chest, a count
        /// after grenades and items, the time after armor and rented weapons (Count, in minutes).
        /// </summary>
        public static string GetRewardPresentationString(UserReward reward, Model model, ViewData viewData)
        {
            StaticGameData data = model.StaticGameData;
            int value = reward.Value;
            switch (reward.RewardType)
            {
                case UserRewardType.Soft:
                    return value.ToString(CultureInfo.InvariantCulture) + " " + Utilities.GetDeclension(value, ScriptLocalization.Get("credits1"), ScriptLocalization.Get("credits2"), ScriptLocalization.Get("credits3"));
                case UserRewardType.Hard:
                    return value.ToString(CultureInfo.InvariantCulture) + " " + ScriptLocalization.Get("GoldDeclension");
                case UserRewardType.Expirience:
                    return value.ToString(CultureInfo.InvariantCulture) + " " + ScriptLocalization.Get("Experience");
                case UserRewardType.Premium:
                    return ScriptLocalization.Get("PREMIUM") + " " + Utilities.MinutsToShortTimeStringNoColorNoSize(value);
                case UserRewardType.UserWeapon:
                    return GetWeaponName(data, value);
                case UserRewardType.Grenade:
                    return GetWeaponName(data, value) + " x" + reward.Count;
                case UserRewardType.RentWeapon:
                    return GetWeaponName(data, value) + " <color=red>" + ScriptLocalization.Get("Rent") + "</color> " + Utilities.MinutsToShortTimeStringNoColorNoSize(reward.Count);
                case UserRewardType.Item:
                    return (data.ContainItem(value) ? ScriptLocalization.Get("Weapons/WeaponName" + data.GetItem(value).Name) : string.Empty) + " x" + reward.Count;
                case UserRewardType.Armor:
                    return (data.ContainArmor(value) ? ScriptLocalization.Get("Armor/" + data.GetArmorTemplate(value).Name) : string.Empty) + " " + Utilities.MinutsToShortTimeStringNoColorNoSize(reward.Count);
                case UserRewardType.CustomizeItem:
                    return ScriptLocalization.Get("Helmet/" + data.GetPersonalItem(value).Name);
                case UserRewardType.Chest:
                    return ScriptLocalization.Get(data.GetChest(value).Name);
                default:
                    return string.Empty;
            }
        }

        public static string GetGameLocalizedModeName(QuarkRoomType roomType)
        {
            return ScriptLocalization.Get(Utilities.GetRoundTypeLocalizationString(roomType));
        }

        /// <summary>
        /// The id as players type it to invite someone: the plain number. It needs nothing from
        /// the model.
        /// </summary>
        public static string CreatePlayerIdString(int playerId, Model model)
        {
            return playerId.ToString(CultureInfo.InvariantCulture);
        }

        private static string GetWeaponName(StaticGameData data, int weaponId)
        {
            return data.ContainWeapon(weaponId) ? ScriptLocalization.Get("Weapons/WeaponName" + data.GetWeapon(weaponId).Name) : string.Empty;
        }
    }
}
