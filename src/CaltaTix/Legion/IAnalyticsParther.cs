/*
 * Contract an analytics backend implements, covering setup, login and sessions, errors, ads, money
 * rewards, purchases, equipment and battle events, chests, tutorial and game flow, and screen
 * views. Several calls take the game's Model, WeaponProfile, ShopOffer or template objects rather
 * than plain strings, so an implementation reads the values it logs from those objects.
 */
using System.Collections;
using System.Collections.Generic;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;

namespace CaltaTix.Legion
{
    public interface IAnalyticsParther
    {
        void Initialization();

        void CustomEvent(string customEventName, IDictionary<string, object> eventData);

        /// <summary>
        /// Price is a decimal with a separate currency string; the receipt and signature are passed
        /// alongside it as strings.
        /// </summary>
        void Transaction(string productId, decimal price, string currency, string receipt, string signature);

        void SetLogin(string userId);
        void LogBeginSession();
        void LogEndSession(int sessionSeconds);
        void LogError(string errorName, string errorDescription);
        void LogAdvertisement(string adSource, string adType);

        void LogMoneyReward(string source, string moneyType, int amount);
        /// <summary>
        /// Attempt and success take the same offer and model, so one purchase can be logged at both
        /// stages.
        /// </summary>
        void LogPurchaseAttempt(ShopOffer offer, Model model);
        void LogPurchaseSuccess(ShopOffer offer, Model model);

        void LogInstallGadget(GadgetTemplate gadget, WeaponProfile profile, Model model);
        void LogEquipItem(string itemName);
        void LogChooseWeaponInBattle(WeaponProfile profile, Model model);
        void LogGetLevel(int newLevel);
        void LogKill(int weaponId, Model model);
        void LogDeath(int weaponId, Model model);

        void LogChestFarmed(ChestTemplate template);

        void LogPassTutorial();
        void LogBeginGame(QuarkRoomType gameType);
        void LogFinishGame(QuarkRoomType gameType, bool win);
        void LogQuitGame(QuarkRoomType gameType);
        void LogPause();

        void LogViewInappShop();
        void LogViewPremiumShop();
        void LogViewShop();
        void LogViewWeapon();
        void LogViewGadget();
        void LogViewProfile();
        void LogViewAchievements();
        void LogViewSettings();
        void LogViewGametypes();
        void LogInGame();
        void LogViewOffer(string offerId);

        void LogLoadingPassed();

    }
}
