// Stand-in for the Quark server: the answers to the commands of chests, daily bonus, ads, offers and payments.
//
// A chest drops one reward of its template (data/project.json "chests"), drawn at random: its drop rate
// (Low to Best: the chance of good rewards) weighs a good reward (gold, premium, armor, a weapon, a
// personal item, a rented weapon) 1 + rate against 4 - rate for the others. A battle chest first
// starts its opening timer (BattleChestOpenSeconds) and drops on the next open once that has run.
// The daily bonus calendar is data/daily.json; the profile's "daily_bonus" keeps the day and whether
// it was taken. CheckOffers answers the calendar (while today's bonus is not taken) and the special
// offer of data/offer.json. No advert is seen by this server: AdvertStart pays the advertising reward
// (data/reward.json, type Advertising) at once, AdvertChestStart readies the advertising chest.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace LegionServers
{
    public static class ChestCommands
    {
        // QuarkError codes of the client.
        private const int AdvertisingError = 40, AdvertisingChestError = 42, CannotGiveDailyBonus = 50,
            CannotGiveDailyBonusAdvert = 51, CanNotOpenChest = 190;

        // ChestType and UserRewardType values of the client.
        private const int ChestFree = 0, ChestBattle = 1, ChestEpicBattle = 2, ChestAds = 4;
        private const int RewardSoft = 0, RewardHard = 1, RewardPremium = 2, RewardArmor = 3, RewardWeapon = 6,
            RewardCustomizeItem = 7, RewardExperience = 8, RewardRentWeapon = 10;

        /// <summary>The shop category that sells each reward type (ShopCommands.Grant gives it).</summary>
        private static readonly string[] RewardCategories =
            { null, null, "premium", "armor", "item", "grenade", "weapon", "customize_item", null, "chest", "weapon_rent" };
        private const int SourceDailyBonus = 0, SourceAdvertisement = 2;
        private const int AdvertisingRewardKey = 7;
        private const int AdsGold = 0, AdsChest = 1;

        /// <summary>The draw of the chests' rewards (a test may set its own).</summary>
        public static Random Draw = new Random();

        public const int BattleChestOpenSeconds = 3;
        public const int FreeChestPeriodSeconds = 24 * 3600;
        public const int AdvertisingPeriodSeconds = 3600;

        public static void Register(QuarkServer server, Store store)
        {
            server.On("UserOpenFreeChest", (connection, parameters) => OpenFreeChest(connection, store, (int)Number(parameters["type"], 0)));
            server.On("UserOpenChest", (connection, parameters) =>
                OpenChest(connection, store, (int)Number(parameters["idx"], -1), (int)Number(parameters["type"], -1)));
            server.On("DailyBonus", (connection, parameters) => GiveDailyBonus(connection, store, 1, CannotGiveDailyBonus));
            server.On("DailyBonusAdvert", (connection, parameters) => GiveDailyBonus(connection, store, 2, CannotGiveDailyBonusAdvert));
            server.On("CheckOffers", (connection, parameters) => CheckOffers(connection, store));
            server.On("AdvertStart", (connection, parameters) => AdvertStart(connection, store));
            server.On("AdvertEnd", (connection, parameters) => connection.Send("UpdateAdvertising", new JsonObject
            {
                ["advertising_count"] = 0,
                ["advertising_date"] = (long?)store.Profile["advertising_date"] ?? 0
            }));
            server.On("AdvertChestStart", (connection, parameters) => AdvertChestStart(connection, store));
            // A payment may start: the payload the store purchase carries.
            server.On("ActivatePayment", (connection, parameters) =>
                connection.Send("ActivatePayment", new JsonObject { ["Payload"] = Guid.NewGuid().ToString("N") }));
        }

        /// <summary>A number of the data, however it is held (parsed or set here); the fallback when absent.</summary>
        private static long Number(JsonNode node, long fallback = 0)
        {
            return node == null ? fallback : (long)Real(node);
        }

        /// <summary>A number of the data as a double, however it is held.</summary>
        public static double Real(JsonNode node)
        {
            return double.Parse(node.ToJsonString(), System.Globalization.CultureInfo.InvariantCulture);
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private static JsonObject ChestTemplate(Store store, int id)
        {
            return store.Read("project.json")["chests"]?[id.ToString()] as JsonObject;
        }

        private static JsonObject ChestTemplateOfType(Store store, int type)
        {
            foreach (var chest in store.Read("project.json")["chests"].AsObject())
                if ((int)Number(chest.Value["type"]) == type)
                    return chest.Value.AsObject();
            return null;
        }

        /// <summary>Type 0: the daily chest, once its date has come; type 4: the advertising chest, once an advert readied it.</summary>
        private static void OpenFreeChest(QuarkConnection connection, Store store, int type)
        {
            JsonObject template = ChestTemplateOfType(store, type == 4 ? ChestAds : ChestFree);
            string refusal = null;
            JsonObject drop = null;
            store.UpdateProfile(p =>
            {
                JsonObject adsChest = p["timers"]["advertising_chest"].AsObject();
                if (template == null || (type != 0 && type != 4))
                    refusal = "No such free chest";
                else if (type == 0 && Number(p["free_chest_date"]) > Now())
                    refusal = "The daily chest is not ready";
                else if (type == 4 && !(bool)adsChest["active"])
                    refusal = "The advertising chest is not ready";
                if (refusal != null)
                    return;
                if (type == 0)
                {
                    p["free_chest_date"] = Now() + FreeChestPeriodSeconds;
                }
                else
                {
                    adsChest["active"] = false;
                    adsChest["available_date"] = Now() + AdvertisingPeriodSeconds;
                }
                drop = Drop(p, template);
            });
            SendDrop(connection, store, refusal, drop);
        }

        /// <summary>Opens the chest at idx of the profile's limited (type 0) or unlimited (type 1) list.</summary>
        private static void OpenChest(QuarkConnection connection, Store store, int idx, int type)
        {
            string refusal = null;
            JsonObject drop = null;
            store.UpdateProfile(p =>
            {
                JsonArray list = p["chests"]?[type == 0 ? "limited" : "unlimited"] as JsonArray;
                JsonObject chest = (type == 0 || type == 1) && list != null && idx >= 0 && idx < list.Count ? list[idx].AsObject() : null;
                JsonObject template = chest == null ? null : ChestTemplate(store, (int)Number(chest["id"]));
                if (template == null || (int)Number(chest["count"]) <= 0)
                {
                    refusal = "No such chest";
                    return;
                }
                int chestType = (int)Number(template["type"]);
                long openDate = Number(chest["open_date"]);
                if (chestType == ChestBattle || chestType == ChestEpicBattle)
                {
                    if (openDate == 0)
                    {
                        chest["open_date"] = Now() + BattleChestOpenSeconds;
                        return;
                    }
                    if (openDate > Now())
                    {
                        refusal = "The chest is still opening";
                        return;
                    }
                }
                chest["open_date"] = 0;
                chest["count"] = (int)Number(chest["count"]) - 1;
                if ((int)Number(chest["count"]) == 0)
                    list.RemoveAt(idx);
                drop = Drop(p, template);
            });
            SendDrop(connection, store, refusal, drop);
        }

        private static void SendDrop(QuarkConnection connection, Store store, string refusal, JsonObject drop)
        {
            if (refusal != null)
            {
                connection.SendError(CanNotOpenChest, refusal);
                return;
            }
            connection.Send("UpdateProfile", store.Profile.DeepClone());
            if (drop != null)
                connection.Send("OpenChest", drop);
        }

        /// <summary>Credits a reward drawn by the template's drop rate; the OpenChest data: money and experience by amount, the rest by id and count.</summary>
        private static JsonObject Drop(JsonObject profile, JsonObject template)
        {
            JsonArray items = template["items"].AsArray();
            int rate = (int)Number(template["drop_rate"]);
            int[] weights = new int[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                int type = (int)Number(items[i]["reward_type"]);
                bool good = type == RewardHard || type == RewardPremium || type == RewardArmor || type == RewardWeapon
                    || type == RewardCustomizeItem || type == RewardRentWeapon;
                weights[i] = good ? 1 + rate : 4 - rate;
            }
            Random draw = Draw;
            int pick;
            lock (draw)
                pick = draw.Next(weights.Sum());
            int drawn = 0;
            while (pick >= weights[drawn])
                pick -= weights[drawn++];
            JsonObject item = items[drawn].AsObject();
            int rewardType = (int)Number(item["reward_type"]);
            int value = (int)Number(item["value"]);
            int count = (int)Number(item["count"]);
            Credit(profile, rewardType, value, count);
            bool byAmount = rewardType == RewardSoft || rewardType == RewardHard || rewardType == RewardExperience;
            return new JsonObject
            {
                ["value"] = byAmount ? count : value,
                ["reward_type"] = rewardType,
                ["count"] = count
            };
        }

        /// <summary>Adds a reward to the profile: money and experience by amount, the rest as the shop sells it (by id and count).</summary>
        public static void Credit(JsonObject profile, int rewardType, int value, int count)
        {
            switch (rewardType)
            {
                case RewardSoft:
                    profile["soft"] = (int)Number(profile["soft"]) + count;
                    break;
                case RewardHard:
                    profile["hard"] = (int)Number(profile["hard"]) + count;
                    break;
                case RewardExperience:
                    profile["exp"] = (int)Number(profile["exp"]) + count;
                    break;
                default:
                    // Premium and armor by days, a rented weapon by minutes, items and throwables by count.
                    ShopCommands.Grant(profile, RewardCategories[rewardType], value, count);
                    break;
            }
        }

        /// <summary>A reward as the calendar and the levels count it: money and experience by value, the rest by count.</summary>
        internal static void CreditByValue(JsonObject profile, int rewardType, int value, int count)
        {
            bool byValue = rewardType == RewardSoft || rewardType == RewardHard || rewardType == RewardExperience;
            Credit(profile, rewardType, value, byValue ? value : count);
        }

        /// <summary>Today's calendar reward, times the multiplier, once a day.</summary>
        private static void GiveDailyBonus(QuarkConnection connection, Store store, int multiplier, int errorCode)
        {
            JsonArray list = store.Read("daily.json")["daily_list"].AsArray();
            JsonObject reward = null;
            store.UpdateProfile(p =>
            {
                JsonObject daily = p["daily_bonus"].AsObject();
                int day = (int)Number(daily["day"]);
                if ((bool)daily["taken"] || day < 0 || day >= list.Count)
                    return;
                daily["taken"] = true;
                JsonObject template = list[day].AsObject();
                int rewardType = (int)Number(template["reward_type"]);
                int value = (int)Number(template["value"]);
                int count = (int)Number(template["count"]);
                // The calendar counts money and experience by value, the rest by count.
                bool byValue = rewardType == RewardSoft || rewardType == RewardHard || rewardType == RewardExperience;
                if (byValue)
                    value *= multiplier;
                else
                    count *= multiplier;
                CreditByValue(p, rewardType, value, count);
                reward = new JsonObject { ["reward_type"] = rewardType, ["action_type"] = SourceDailyBonus, ["value"] = value, ["count"] = count };
            });
            if (reward == null)
            {
                connection.SendError(errorCode, "The daily bonus is taken");
                return;
            }
            connection.Send("UpdateProfile", store.Profile.DeepClone());
            connection.Send("UserReward", reward);
        }

        /// <summary>The calendar while today's bonus is not taken, and the special offer.</summary>
        private static void CheckOffers(QuarkConnection connection, Store store)
        {
            JsonObject daily = store.Profile["daily_bonus"]?.AsObject();
            if (daily != null && !(bool)daily["taken"])
            {
                connection.Send("ShowCalendar", new JsonObject
                {
                    ["daily_list"] = store.Read("daily.json")["daily_list"].DeepClone(),
                    ["current_day"] = (int)Number(daily["day"])
                });
            }
            JsonObject offer = store.Read("offer.json").AsObject();
            offer["exp_date"] = Now() + Number(offer["duration"]);
            offer.Remove("duration");
            connection.Send("OfferEvent", offer);
        }

        /// <summary>Pays the advertising reward in gold, then no advert until the period has passed.</summary>
        private static void AdvertStart(QuarkConnection connection, Store store)
        {
            int gold = 0;
            foreach (JsonNode reward in store.Read("reward.json").AsArray())
                if ((int)Number(reward["key"]) == AdvertisingRewardKey)
                    gold = (int)Number(reward["hard"]);
            bool refused = false;
            JsonObject userReward = null;
            store.UpdateProfile(p =>
            {
                if (Number(p["advertising_date"]) > Now())
                {
                    refused = true;
                    return;
                }
                p["advertising_date"] = Now() + AdvertisingPeriodSeconds;
                Credit(p, RewardHard, 0, gold);
                userReward = new JsonObject { ["reward_type"] = RewardHard, ["action_type"] = SourceAdvertisement, ["value"] = gold, ["count"] = 1 };
            });
            if (refused)
            {
                connection.SendError(AdvertisingError, "No advert before the advertising date");
                return;
            }
            connection.Send("ShowAdvert", Advert(AdsGold));
            connection.Send("UpdateProfile", store.Profile.DeepClone());
            connection.Send("UserReward", userReward);
        }

        /// <summary>Readies the advertising chest (once its period has passed) and asks for the rewarded advert.</summary>
        private static void AdvertChestStart(QuarkConnection connection, Store store)
        {
            bool refused = false;
            store.UpdateProfile(p =>
            {
                JsonObject adsChest = p["timers"]["advertising_chest"].AsObject();
                if (Number(adsChest["available_date"]) > Now())
                {
                    refused = true;
                    return;
                }
                adsChest["active"] = true;
                adsChest["started_date"] = Now();
            });
            if (refused)
            {
                connection.SendError(AdvertisingChestError, "The advertising chest is reloading");
                return;
            }
            connection.Send("UpdateProfile", store.Profile.DeepClone());
            connection.Send("ShowAdvert", Advert(AdsChest));
        }

        private static JsonObject Advert(int urlType)
        {
            return new JsonObject { ["reward"] = true, ["advert_platform"] = 0, ["disableable"] = false, ["url_type"] = urlType };
        }
    }
}
