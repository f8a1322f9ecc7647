/*
 * Adapts the game's analytics calls to Unity Analytics, sending almost every one as a named custom
 * event whose parameters go in a string-to-object dictionary; calls without parameters pass an
 * empty dictionary. Weapon names are looked up by id in the model's static game data, and purchase
 * details come from the model's shop and AnalyticsUtilities. Transactions and the user id use
 * their own Unity Analytics calls instead. Initialization, session begin and purchase attempt have
 * empty bodies, so those events reach only the other partner.
 */
using System.Collections.Generic;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using UnityEngine;
using UnityEngine.Analytics;

namespace CaltaTix.Legion.Analytics
{
	public class UnityAnalyticsParther : IAnalyticsParther
	{
		public void Initialization()
		{
		}

		public void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			// Every other logging method in this class funnels through here, so this is the one
			// place the Unity Analytics custom event call is made.
			UnityEngine.Analytics.Analytics.CustomEvent(customEventName, eventData);
		}

		public void Transaction(string productId, decimal price, string currency, string receipt, string signature)
		{
			UnityEngine.Analytics.Analytics.Transaction(productId, price, currency, receipt, signature);
		}

		public void SetLogin(string userId)
		{
			// The user id is set before the login event is sent, and that event carries the
			// platform and system language enum names as its parameters.
			UnityEngine.Analytics.Analytics.SetUserId(userId);

			CustomEvent("SetLogin", new Dictionary<string, object> {
				{"platform", Application.platform.ToString()},
				{"language", Application.systemLanguage.ToString()}
			});
		}

		public void LogBeginSession()
		{
		}

		public void LogEndSession(int sessionSeconds)
		{
			// The seconds arrive already truncated to whole seconds by the session meter.
			CustomEvent("session_end", new Dictionary<string, object> {
				{ "seconds" , sessionSeconds }
			});
		}

		public void LogError(string errorName, string errorDescription)
		{
			// The error name is stored twice, alone as the category and as the prefix of the
			// description, e.g. "Timeout: no reply".
			CustomEvent("error", new Dictionary<string, object>
			{
				{ "category" , errorName },
				{ "description" , errorName + ": " + errorDescription }
			});
		}

		public void LogAdvertisement(string adSource, string adType)
		{
			CustomEvent("advertisement", new Dictionary<string, object>
			{
				{ "source" , adSource },
				{ "type" , adType }
			});
		}

		public void LogPurchaseSuccess(ShopOffer offer, Model model)
		{
			var itemName = AnalyticsUtilities.GetItemNameByShopOffer(offer, model);
			// Hard-currency offers log as "gold_purchase" and any other currency as
			// "soft_purchase"; both carry "purchase" in the event field plus item, category and
			// price.
			var eventName = offer.Currency == ShopCurrency.Hard ? "gold_purchase" : "soft_purchase";

			CustomEvent(eventName, new Dictionary<string, object>
			{
				{ "event" , "purchase" },
				{ "item" , itemName },
				{ "category" , model.Shop.GetCategory(offer.Id).ToString() },
				{ "amount" , offer.Price },
			});
		}

		public void LogInstallGadget(GadgetTemplate gadget, WeaponProfile profile, Model model)
		{
			var weapon = model.StaticGameData.GetWeapon(profile.Id);
			CustomEvent("install_gadget", new Dictionary<string, object>
			{
				{ "name", gadget.Name + "_" + weapon.Name}
			});
		}

		public void LogPassTutorial()
		{
			CustomEvent("pass_tutorial", new Dictionary<string, object>());
		}

		public void LogBeginGame(QuarkRoomType gameType)
		{
			// The room type enum is stored as the dictionary value itself, not as a string.
			CustomEvent("begin_game", new Dictionary<string, object>
			{
				{ "game_type", gameType}
			});
		}

		public void LogFinishGame(QuarkRoomType gameType, bool win)
		{
			// Unlike begin and quit, the finish event also records whether the player won.
			CustomEvent("finish_game", new Dictionary<string, object>
			{
				{ "game_type", gameType},
				{ "win", win}
			});
		}

		public void LogQuitGame(QuarkRoomType gameType)
		{
			CustomEvent("quit_game", new Dictionary<string, object>
			{
				{ "game_type", gameType}
			});
		}

		public void LogPause()
		{
			CustomEvent("pause", new Dictionary<string, object>());
		}

		public void LogKill(int weaponId, Model model)
		{
			// A non-positive weapon id returns before the lookup, so no event goes out; LogDeath
			// keeps the same rule.
			if (weaponId <= 0) return;
			var weapon = model.StaticGameData.GetWeapon(weaponId);
			CustomEvent("kill", new Dictionary<string, object>
			{
				{"weapon", weapon.Name}
			});
		}

		public void LogDeath(int weaponId, Model model)
		{
			if (weaponId <= 0) return;
			var weapon = model.StaticGameData.GetWeapon(weaponId);
			CustomEvent("death", new Dictionary<string, object>
			{
				{"weapon", weapon.Name}
			});
		}

		public void LogViewInappShop()
		{
			CustomEvent("visit_inapp_shop", new Dictionary<string, object>());
		}

		public void LogViewPremiumShop()
		{
			CustomEvent("visit_premium_shop", new Dictionary<string, object>());
		}

		public void LogViewShop()
		{
			CustomEvent("visit_shop", new Dictionary<string, object>());
		}

		public void LogViewWeapon()
		{
			CustomEvent("visit_shop_weapon", new Dictionary<string, object>());
		}

		public void LogViewGadget()
		{
			CustomEvent("visit_shop_gadget", new Dictionary<string, object>());
		}

		public void LogViewProfile()
		{
			CustomEvent("visit_profile", new Dictionary<string, object>());
		}

		public void LogViewAchievements()
		{
			CustomEvent("visit_achievements", new Dictionary<string, object>());
		}

		public void LogViewSettings()
		{
			CustomEvent("visit_settings", new Dictionary<string, object>());
		}

		public void LogMoneyReward(string source, string moneyType, int amount)
		{
			CustomEvent("user_reward", new Dictionary<string, object>
			{
				{ "source", source },
				{ "money_type", moneyType },
				{ "amount", amount },

			});
		}

		public void LogPurchaseAttempt(ShopOffer offer, Model model)
		{
		}

		public void LogEquipItem(string itemName)
		{
			CustomEvent("equip_item", new Dictionary<string, object>
			{
				{"item", itemName}
			});
		}

		public void LogChooseWeaponInBattle(WeaponProfile profile, Model model)
		{
			// The weapon's name, not its profile id, is sent as the item.
			var weapon = model.StaticGameData.GetWeapon(profile.Id);
			CustomEvent("choose_item_in_battle", new Dictionary<string, object>
			{
				{"item", weapon.Name}
			});
		}

		public void LogGetLevel(int newLevel)
		{
			CustomEvent("get_level", new Dictionary<string, object>
			{
				{ "level", newLevel}
			});
		}

		public void LogLoadingPassed()
		{
			CustomEvent("pass_loading", new Dictionary<string, object>());
		}

		public void LogViewGametypes()
		{
			CustomEvent("visit_gametypes", new Dictionary<string, object>());
		}

		public void LogViewOffer(string offerId)
		{
			CustomEvent("view_offer", new Dictionary<string, object>
			{
				{"offer_id", offerId}
			});
		}

		public void LogInGame()
		{
			CustomEvent("visit_game", new Dictionary<string, object>());
		}

		public void LogChestFarmed(ChestTemplate template)
		{
			CustomEvent("farmed_chest", new Dictionary<string, object>
			{
				{"name", template.Name}
			});
		}
	}
}
