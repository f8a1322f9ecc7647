/*
 * Adapts the game's analytics calls to the GameAnalytics SDK, turning each one into a design,
 * resource, progression, business or error event. Design event ids are a fixed prefix joined to a
 * name with colons, such as "kill:" plus the weapon name. Weapon names come from the passed
 * model's static game data by id, and purchase details come from the model's shop. Session begin
 * and end, login, custom events and purchase attempts have empty bodies, so those events reach
 * only the other partner.
 */
using System.Collections.Generic;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Setup;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;

namespace CaltaTix.Legion.Analytics
{
	class GameAnalyticsPartner : IAnalyticsParther
	{
		public void Initialization()
		{
			// Turns off the SDK's info logging both in the editor and in built players; the facade
			// calls this once, when it first fills its partner list.
			GameAnalytics.SettingsGA.InfoLogEditor = false;
			GameAnalytics.SettingsGA.InfoLogBuild = false;
		}

		public void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
		}

		public void Transaction(string productId, decimal price, string currency, string receipt, string signature)
		{
			// Sends the purchase as a Google Play business event, passing the store receipt and
			// signature through unchanged.
			GameAnalytics.NewBusinessEventGooglePlay(currency, (int)price, "item type", productId, "cart type", receipt, signature);
		}

		public void SetLogin(string userId)
		{
		}

		public void LogBeginSession()
		{
		}

		public void LogEndSession(int sessionSeconds)
		{
		}

		public void LogError(string errorName, string errorDescription)
		{
			// Joins name and description into one message, so "Timeout" and "no reply" become
			// "Timeout = no reply", always with Error severity.
			GameAnalytics.NewErrorEvent(GAErrorSeverity.Error, errorName + " = " + errorDescription);
		}

		public void LogAdvertisement(string adSource, string adType)
		{
			GameAnalytics.NewDesignEvent("advertisement_show:" + adSource + ":" + adType);
		}

		public void LogMoneyReward(string source, string moneyType, int amount)
		{
			// Money rewards are a Source flow: moneyType is the resource currency, amount the
			// quantity and source the item type.
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, moneyType, amount, source, "itemId");
		}

		public void LogPurchaseAttempt(ShopOffer offer, Model model)
		{
		}

		public void LogPurchaseSuccess(ShopOffer offer, Model model)
		{

			ShopCategory category = model.Shop.GetCategory(offer.Id);
			string itemName = AnalyticsUtilities.GetItemNameByShopOffer(offer, model);

			// This Sink flow mirrors the Source flow of money rewards: the offer's currency enum
			// name is the resource currency, its price the amount, the shop category name the item
			// type and the looked-up item name the item id.
			GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, offer.Currency.ToString(), offer.Price, category.ToString(), itemName);
		}

		public void LogInstallGadget(GadgetTemplate gadget, WeaponProfile profile, Model model)
		{
			var weapon = model.StaticGameData.GetWeapon(profile.Id);
			// Pairs the two names so one id shows which gadget went on which weapon, e.g. gadget
			// "Scope" on weapon "Rifle" gives "install_gadget:Scope_Rifle".
			var itemName = gadget.Name + "_" + weapon.Name;
			GameAnalytics.NewDesignEvent("install_gadget:" + itemName);
		}

		public void LogEquipItem(string itemName)
		{
			GameAnalytics.NewDesignEvent("equip_item:" + itemName);
		}

		public void LogChooseWeaponInBattle(WeaponProfile profile, Model model)
		{
			var weapon = model.StaticGameData.GetWeapon(profile.Id);
			GameAnalytics.NewDesignEvent("choose_item_in_battle:" + weapon.Name);
		}

		public void LogGetLevel(int newLevel)
		{
			// Reaching a level is reported as a completed "Level" progression, with newLevel as
			// its score.
			GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "Level", newLevel);
		}

		public void LogKill(int weaponId, Model model)
		{
			// A non-positive weapon id returns before the lookup, so no event is sent for it;
			// LogDeath keeps the same rule.
			if (weaponId <= 0) return;
			var weapon = model.StaticGameData.GetWeapon(weaponId);
			GameAnalytics.NewDesignEvent("kill:" + weapon.Name);
		}

		public void LogDeath(int weaponId, Model model)
		{
			if (weaponId <= 0) return;
			var weapon = model.StaticGameData.GetWeapon(weaponId);
			GameAnalytics.NewDesignEvent("death:" + weapon.Name);
		}

		public void LogChestFarmed(ChestTemplate template)
		{
			GameAnalytics.NewDesignEvent("farmed_chest:" + template.Name);
		}

		public void LogPassTutorial()
		{
			GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "Tutorial");
		}

		public void LogBeginGame(QuarkRoomType gameType)
		{
			GameAnalytics.NewDesignEvent("begin_game:" + gameType);
		}

		public void LogFinishGame(QuarkRoomType gameType, bool win)
		{
			GameAnalytics.NewDesignEvent("finish_game:" + gameType);
		}

		public void LogQuitGame(QuarkRoomType gameType)
		{
			GameAnalytics.NewDesignEvent("quit_game:" + gameType);
		}

		public void LogPause()
		{
			GameAnalytics.NewDesignEvent("pause");
		}

		public void LogViewInappShop()
		{
			GameAnalytics.NewDesignEvent("visit_inapp_shop");
		}

		public void LogViewPremiumShop()
		{
			GameAnalytics.NewDesignEvent("visit_premium_shop");
		}

		public void LogViewShop()
		{
			GameAnalytics.NewDesignEvent("visit_shop");
		}

		public void LogViewWeapon()
		{
			GameAnalytics.NewDesignEvent("visit_shop_weapon");
		}

		public void LogViewGadget()
		{
			GameAnalytics.NewDesignEvent("visit_shop_gadget");
		}

		public void LogViewProfile()
		{
			GameAnalytics.NewDesignEvent("visit_profile");
		}

		public void LogViewAchievements()
		{
			GameAnalytics.NewDesignEvent("visit_achievements");
		}

		public void LogViewSettings()
		{
			GameAnalytics.NewDesignEvent("visit_settings");
		}

		public void LogViewGametypes()
		{
			GameAnalytics.NewDesignEvent("visit_gametypes");
		}

		public void LogInGame()
		{
			GameAnalytics.NewDesignEvent("loading completed");
		}

		public void LogViewOffer(string offerId)
		{
			GameAnalytics.NewDesignEvent("view_offer");
		}

		public void LogLoadingPassed()
		{
			GameAnalytics.NewDesignEvent("pass_loading");
		}
	}
}
