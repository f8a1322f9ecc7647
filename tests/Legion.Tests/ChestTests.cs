/*
 * Covers the main menu's chest, daily bonus, advert, in-app purchase and special offer screens. A
 * test may first edit the server store's profile through ServerProfile and then signs in, so the
 * client starts from that profile. It changes the menu state directly with Open, clicks named UI
 * paths, and checks both the shown text and the Model's profile. The chest draw, the advert
 * providers' availability and EngineLoop's real-time mode are static switches; each is changed for
 * one test only and put back in a finally block, because the fixture is shared across the
 * collection. OpenFromWindow is the common way a chest gets opened and its drop waited for.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using CaltaTix.Legion.UI;
using LegionPlayer;
using LegionServers;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

namespace Legion.Tests
{
    [Collection("Program")]
    public class ChestTests
    {
        /// <summary>
        /// Shared by every test class in the "Program" collection, whose tests xUnit runs one after
        /// another.
        /// </summary>
        private readonly ProgramFixture _program;

        public ChestTests(ProgramFixture program)
        {
            _program = program;
            // Runs before every test, because xUnit builds a new instance for each test.
            _program.ResetEngine();
        }

        /// <summary>
        /// Edits the profile held by the server store; tests call it before SignIn so the signed-in
        /// client loads the change, or, as the calendar test does, before asking the client to
        /// check offers again.
        /// </summary>
        private void ServerProfile(System.Action<JsonObject> change)
        {
            _program.Servers.Store.UpdateProfile(change);
        }

        private static void Open(MainMenuUiState.UserInterfaceState state)
        {
            Object.FindObjectOfType<MainMenuUiState>().ChangeState(state);
            // Switches the menu state without clicking, then allows 15 frames for the panel to
            // appear.
            EngineLoop.RunFrames(15);
        }

        private static void Click(string path)
        {
            GameObject target = GameObject.Find(path);
            // Fails with the path in the message when the object is missing or inactive, rather
            // than passing null on to Commands.Click.
            Assert.True(target != null, "no active " + path);
            Commands.Click(target);
        }

        private static string Text(string path)
        {
            // There is no null check, so a missing object throws a NullReferenceException, which
            // fails the test.
            return GameObject.Find(path).GetComponent<Text>().text;
        }

        private static ChestUiItem Tile(ChestLimitedType type)
        {
            // First throws InvalidOperationException when no tile of that limited type is shown.
            return Object.FindObjectsOfType<ChestUiItem>().First(t => t._myRoadMap._limitedType == type);
        }

        /// <summary>Clicks a chest tile (unless the window is open already), then the window's Open; returns once the drop is shown and the profile has changed.</summary>
        private static void OpenFromWindow(Model model, ChestUiItem tile)
        {
            // The profile object held now is kept so the wait below can tell when the Model holds
            // a different one.
            PlayerProfile before = model.Profile;
            if (tile != null)
            {
                Commands.Click(tile.gameObject);
                EngineLoop.RunFrames(2);
            }
            // The name shown before opening is kept; the drop has arrived once the name differs
            // and the profile has changed.
            string shown = Text("Canvas/ChestBonus/ChestWindow/ItemName");
            Click("Canvas/ChestBonus/ChestWindow/Open");
            Assert.True(EngineLoop.RunUntil(() => model.Profile != before && Text("Canvas/ChestBonus/ChestWindow/ItemName") != shown, 500));
            // The opening animation runs its half second.
            EngineLoop.RunFrames(30);
        }

        [Fact]
        public void ChestShopListsChestsAndFreePaidAndLimitedChestsDropIntoTheWindow()
        {
            ServerProfile(p => p["free_chest_date"] = 0);
            // Each chest drops its first reward.
            ChestCommands.Draw = new FirstDraw();
            try
            {
                OpenChestsFromTheWindow();
            }
            finally
            {
                // Restored even when the test fails, so later tests get random draws again.
                ChestCommands.Draw = new System.Random();
            }
        }

        /// <summary>A draw that always comes out at its lowest value.</summary>
        private sealed class FirstDraw : System.Random
        {
            /// <summary>
            /// Only Next(int) is overridden; Random's other methods still give random values.
            /// </summary>
            public override int Next(int maxValue)
            {
                return 0;
            }
        }

        private void OpenChestsFromTheWindow()
        {
            Model model = _program.SignIn();
            Open(MainMenuUiState.UserInterfaceState.PremiumMenu);
            Click("Canvas/PremiumMenu/Tabs/ChestsTab");
            EngineLoop.RunFrames(2);
            // Only two chests are listed, the gold chest before the battle chest.
            Assert.Equal(new[] { "Chest_Gold", "Chest_Battle" },
                Object.FindObjectsOfType<ChestShopElementUI>().Select(e => e.GetChestTemplate().Name).ToArray());

            Open(MainMenuUiState.UserInterfaceState.ChestBonus);
            int soft = model.Profile.SoftMoney;
            OpenFromWindow(model, Tile(ChestLimitedType.Daily));
            // With the first reward drawn, the daily chest gives 200 soft money, and the profile
            // rises by the same amount.
            Assert.Equal("+200", Text("Canvas/ChestBonus/ChestWindow/ItemValue"));
            Assert.Equal(soft + 200, model.Profile.SoftMoney);
            Assert.True(model.Profile.FreeChestTime > ServerUtcTime.Seconds);
            Click("Canvas/ChestBonus/ChestWindow/Close");
            EngineLoop.RunFrames(2);

            // The gold chest drops its weapon.
            OpenFromWindow(model, Tile(ChestLimitedType.Unlimited));
            // The gold chest's first reward is weapon 4.
            Assert.True(model.Profile.HaveWeapon(4));
            Click("Canvas/ChestBonus/ChestWindow/Close");
            EngineLoop.RunFrames(2);

            // The limited battle chest starts its timer first, and opens once it has run.
            ChestUiItem battle = Tile(ChestLimitedType.Limited);
            // OnClick is sent straight to the tile; the first click on a limited chest starts its
            // timer instead of opening it.
            battle.gameObject.SendMessage("OnClick");
            Assert.True(EngineLoop.RunUntil(() => battle.Status == ChestStatus.OPENPROGRESS, 300));
            // Its Skip offers to pay for the time left.
            Commands.Click(battle.transform.Find("Opening/Skip").gameObject);
            EngineLoop.RunFrames(5);
            Assert.Equal("ConfirmOpenCase", Text("Canvas/MessageBox/Root/MessageChoose/Message"));
            Click("Canvas/MessageBox/Root/MessageChoose/Close");
            // The chest timer is only waited out with EngineLoop in real time; the finally block
            // switches it back even when the wait times out.
            EngineLoop.RealTime = true;
            try
            {
                Assert.True(EngineLoop.RunUntil(() => battle.Status == ChestStatus.READY, 250));
            }
            finally
            {
                EngineLoop.RealTime = false;
            }
            soft = model.Profile.SoftMoney;
            OpenFromWindow(model, battle);
            // The battle chest's first reward is 300 soft money, and once opened it leaves the
            // limited list empty.
            Assert.Equal(soft + 300, model.Profile.SoftMoney);
            Assert.Empty(model.Profile.Chests.Limited);
        }

        [Fact]
        public void ChestsOfOneKindDropDifferentRewardsByTheirRates()
        {
            // Twelve copies of chest 3 with open date 0, so the client can open all of them.
            ServerProfile(p => p["chests"]["unlimited"] = new JsonArray(new JsonObject { ["id"] = 3, ["count"] = 12, ["open_date"] = 0 }));
            Model model = _program.SignIn();
            var rewards = new List<UserRewardType>();
            // The third argument of the success event is the reward's type, and only that is
            // recorded.
            model.Quark.OpenChestSucces += (value, count, type) => rewards.Add((UserRewardType)type);
            for (int i = 1; i <= 12; i++)
            {
                model.Quark.OpenChest(0, ChestLimitedType.Unlimited);
                // Each request waits for its answer before the next is sent, so after request i
                // exactly i rewards are recorded.
                Assert.True(EngineLoop.RunUntil(() => rewards.Count == i, 300));
            }
            // At least two kinds of reward among the twelve; on failure the message lists every
            // type drawn.
            Assert.True(rewards.Distinct().Count() > 1, string.Join(", ", rewards));
            // All twelve chests have been used up.
            Assert.Empty(model.Profile.Chests.Unlimited);
        }

        [Fact]
        public void CalendarOpensOnTheCurrentDayAndTheBonusIsCreditedOnce()
        {
            // Marking today's bonus as not taken makes the calendar show up after sign-in.
            ServerProfile(p => p["daily_bonus"]["taken"] = false);
            Model model = _program.SignIn();
            var errors = new List<QuarkError>();
            model.ExchangeError += (error, message) => errors.Add(error);

            // The main panel's CheckOffers brings the calendar; the checker opens it after three seconds.
            Assert.True(EngineLoop.RunUntil(() => Object.FindObjectOfType<MainMenuUiDailyBonusBehaviour>() != null, 400));
            // The calendar comes up through the menu's DialyRewards state.
            Assert.Equal(MainMenuUiState.UserInterfaceState.DialyRewards, Object.FindObjectOfType<MainMenuUiState>().UiState);
            MainMenuUiDailyBonusBehaviour daily = Object.FindObjectOfType<MainMenuUiDailyBonusBehaviour>();
            Assert.Equal(7, daily._scrollViewItems.Count);
            // Seven days are listed; day 1 (index 1) is checked as taken, and day 2 (index 2) is
            // today's, highlighted and not yet checked.
            Assert.Equal(DailyRewardHighlighType.HIGHLIGHT, daily._scrollViewItems[2].Highlight);
            Assert.True(daily._scrollViewItems[1]._checkedGameObject.activeSelf);
            Assert.False(daily._scrollViewItems[2]._checkedGameObject.activeSelf);

            // Declining the double takes the plain bonus; asking again is refused.
            int soft = model.Profile.SoftMoney;
            Commands.Click(daily._scrollViewItems[2].gameObject);
            EngineLoop.RunFrames(5);
            // Close on the double-reward question takes the plain bonus of 1000.
            Click("Canvas/MessageBox/Root/MessageChoose/Close");
            Assert.True(EngineLoop.RunUntil(() => model.Profile.SoftMoney != soft, 300));
            Assert.Equal(soft + 1000, model.Profile.SoftMoney);
            // A second claim on the same day is refused with CannotGiveDailyBonus and the money
            // does not change.
            model.Quark.GiveDailyBonus();
            Assert.True(EngineLoop.RunUntil(() => errors.Count > 0, 300));
            Assert.Equal(QuarkError.CannotGiveDailyBonus, errors[0]);
            Assert.Equal(soft + 1000, model.Profile.SoftMoney);

            // On another day the doubled bonus (after an advert) is twice the day's reward.
            ServerProfile(p => p["daily_bonus"]["taken"] = false);
            // Clears taken again and has the client check its offers, which brings the calendar
            // back.
            model.CheckOffers();
            Assert.True(EngineLoop.RunUntil(() => daily.isActiveAndEnabled, 400));
            // The claim is sent as a message straight to the calendar instead of clicking the
            // tile.
            daily.gameObject.SendMessage("TryClaimRewardByItem", daily._scrollViewItems[2]);
            EngineLoop.RunFrames(5);
            // Ok accepts the advert; the doubled bonus of 2000 on top of the earlier 1000 gives
            // soft + 3000.
            Click("Canvas/MessageBox/Root/MessageChoose/Ok");
            Assert.True(EngineLoop.RunUntil(() => model.Profile.SoftMoney != soft + 1000, 300));
            Assert.Equal(soft + 3000, model.Profile.SoftMoney);
        }

        /// <summary>Opens the premium menu's chest shop and taps Buy on its first chest, the gold chest (40 gold).</summary>
        private static void BuyTheGoldChest()
        {
            Open(MainMenuUiState.UserInterfaceState.PremiumMenu);
            Click("Canvas/PremiumMenu/Tabs/ChestsTab");
            EngineLoop.RunFrames(2);
            // Only one chest offer exists, so the single ChestOffer(Clone) row is the gold chest.
            Click("Canvas/PremiumMenu/ChestsPage/ChestScroll/ChestOffer(Clone)/Buy");
            EngineLoop.RunFrames(5);
        }

        [Fact]
        public void AChestBoughtInTheShopIsConfirmedWithItsDropsAndOpens()
        {
            Model model = _program.SignIn();
            BuyTheGoldChest();
            Assert.Equal("Chest_Gold", Text("Canvas/MessageBox/Root/MessageChests/Chest"));
            Assert.Equal("40", Text("Canvas/MessageBox/Root/MessageChests/Price"));
            // The confirmation lists the chest's five possible drops.
            Assert.Equal(5, GameObject.Find("Canvas/MessageBox/Root/MessageChests/Drops").transform.childCount);
            Click("Canvas/MessageBox/Root/MessageChests/Ok");
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Canvas/ChestBonus/ChestWindow") != null, 500));
            // The profile starts with 50 gold, and buying the chest takes its price of 40.
            Assert.Equal(50 - 40, model.Profile.HardMoney);
            // A null tile tells OpenFromWindow that the chest window is already open.
            OpenFromWindow(model, null);
        }

        [Fact]
        public void TooLittleGoldForAChestOpensTheGoldPage()
        {
            // 10 gold is less than the chest's price of 40.
            ServerProfile(p => p["hard"] = 10);
            _program.SignIn();
            BuyTheGoldChest();
            Click("Canvas/MessageBox/Root/MessageChests/Ok");
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Canvas/MessageBox/Root/AcceptCancel") != null, 300));
            Assert.Equal("NoEnoughtMoney", Text("Canvas/MessageBox/Root/AcceptCancel/Header"));
            EngineLoop.RunFrames(2);
            var exceptions = new List<string>();
            // Logged exceptions are collected from here on, so the test can check that opening the
            // gold page raises none.
            Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
            // The gold page opens, and the pack that covers the price is looked for among the shops' tiles.
            Click("Canvas/MessageBox/Root/AcceptCancel/Ok");
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Canvas/PremiumMenu/GoldPage/Inapp/Packs/Pack(Clone)") != null, 300));
            // Thirty more frames let the search for the pack that covers the price finish before
            // the exceptions are checked.
            EngineLoop.RunFrames(30);
            Assert.Empty(exceptions);
        }

        [Fact]
        public void GoldForAdsAndTheAdChestRunAnAdvertAndPay()
        {
            // Zero dates and an inactive timer make both the gold-for-advert offer and the
            // advertising chest available.
            ServerProfile(p =>
            {
                p["advertising_date"] = 0;
                p["timers"]["advertising_chest"]["active"] = false;
                p["timers"]["advertising_chest"]["available_date"] = 0;
            });
            Model model = _program.SignIn();
            Open(MainMenuUiState.UserInterfaceState.PremiumMenu);
            Click("Canvas/PremiumMenu/Tabs/GoldTab");
            EngineLoop.RunFrames(2);
            int hard = model.Profile.HardMoney;
            Assert.Equal("+5", Text("Canvas/PremiumMenu/GoldPage/FreeGoldOffer/Advert/Watch/Text"));
            Click("Canvas/PremiumMenu/GoldPage/FreeGoldOffer/Advert/Watch");
            Assert.True(EngineLoop.RunUntil(() => model.Profile.HardMoney == hard + 5, 300));
            // Once the advert has paid, the offer shows its timer within 10 frames.
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Canvas/PremiumMenu/GoldPage/FreeGoldOffer/Timer") != null, 10));

            // The advertising chest: confirm the advert, which readies the chest, then open it.
            Open(MainMenuUiState.UserInterfaceState.ChestBonus);
            int soft = model.Profile.SoftMoney;
            // Item 51 in the medkit slot is one of the advertising chest's two possible drops.
            int medkits = model.Profile.GetItemProfile(51, WeaponSlot.Medkit).Count;
            Tile(ChestLimitedType.Ads).gameObject.SendMessage("OnClick");
            EngineLoop.RunFrames(5);
            Click("Canvas/MessageBox/Root/MessageChoose/Ok");
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Canvas/ChestBonus/ChestWindow") != null, 500));
            Click("Canvas/ChestBonus/ChestWindow/Open");
            // It drops its credits or its medkit.
            Assert.True(EngineLoop.RunUntil(() => model.Profile.SoftMoney == soft + 150 || model.Profile.GetItemProfile(51, WeaponSlot.Medkit).Count == medkits + 1, 300));
            // Opening the chest leaves its timer inactive.
            Assert.False(model.Profile.Timers.Chest.Active);
        }

        [Fact]
        public void WithNoAdvertTheAdChestShowsItCannotShowAds()
        {
            ServerProfile(p => p["timers"]["advertising_chest"]["available_date"] = 0);
            Model model = _program.SignIn();
            // Both advert providers report no advert; the finally block puts them back for later
            // tests.
            Advertisement.StandInAdAvailable = false;
            AdColony.StandInAdAvailable = false;
            try
            {
                Open(MainMenuUiState.UserInterfaceState.PremiumMenu);
                Click("Canvas/PremiumMenu/Tabs/ChestsTab");
                EngineLoop.RunFrames(2);
                int soft = model.Profile.SoftMoney;
                Click("Canvas/PremiumMenu/ChestsPage/AdsChest/Play");
                Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Canvas/MessageBox/Root/Message") != null, 300));
                Assert.Equal("CantShowAdsErrorHeader", Text("Canvas/MessageBox/Root/Message/Header"));
                EngineLoop.RunFrames(30);
                // Without an advert no chest window opens and no money is paid.
                Assert.Null(GameObject.Find("Canvas/ChestBonus/ChestWindow"));
                Assert.Equal(soft, model.Profile.SoftMoney);
            }
            finally
            {
                Advertisement.StandInAdAvailable = true;
                AdColony.StandInAdAvailable = true;
            }
        }

        [Fact]
        public void InappPacksAreListedAndAnUnpaidPurchaseShowsTheFailure()
        {
            Model model = _program.SignIn();
            Open(MainMenuUiState.UserInterfaceState.PremiumMenu);
            Click("Canvas/PremiumMenu/Tabs/GoldTab");
            EngineLoop.RunFrames(2);
            InappShopUI shop = Object.FindObjectOfType<InappShopUI>();
            // Passing true includes inactive children, so hidden packs are listed as well.
            InappElementUI[] packs = shop._buttonsContainer.GetComponentsInChildren<InappElementUI>(true);
            Assert.Equal(new[] { "gold_pack_1", "gold_pack_2", "gold_pack_3", "gold_pack_4" }, packs.Select(p => p.GetData().InappId).ToArray());
            // Before any payment the two dearest packs are hidden.
            Assert.Equal(2, packs.Count(p => p.gameObject.activeSelf));
            Assert.Equal("USD 0.01", packs[0]._realPrice.text);

            int hard = model.Profile.HardMoney;
            Commands.Click(packs[0].gameObject);
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Canvas/MessageBox/Root/Message") != null, 300));
            // Contains is used because the message shows the failure's text with more around it.
            Assert.Contains("PaymentDeclined", Text("Canvas/MessageBox/Root/Message/Message"));
            Assert.Equal(hard, model.Profile.HardMoney);
        }

        [Fact]
        public void GrantedOfferShowsTheWidgetAndTheWindow()
        {
            Model model = _program.SignIn();
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Canvas/MainMenu/SpecialOffer") != null, 300));
            // Sign-in grants special offer 1, whose widget appears in the main menu.
            Assert.Equal(1, model.SpecialOffer.SpecialOfferCode);
            EngineLoop.RunFrames(2);
            // The timer may read 2:00:00 or anything from 1:50:00 to 1:59:59, which leaves room
            // for time passing before it is read.
            Assert.Matches("^(2:00:00|1:5[0-9]:[0-9][0-9])$", Text("Canvas/MainMenu/SpecialOffer/Timer"));

            Click("Canvas/MainMenu/SpecialOffer");
            EngineLoop.RunFrames(2);
            Assert.Equal("USD 0.01", Text("Canvas/SpecialOfferWindow/Buy/Text"));
            Assert.Matches("^(2:00:00|1:5[0-9]:[0-9][0-9])$", Text("Canvas/SpecialOfferWindow/Timer"));
            // The window lists the offer's two rewards, 500 and 20000.
            Assert.Equal(new[] { "500", "20000" },
                Object.FindObjectsOfType<SpecialOfferUIElement>().Select(e => e.GetComponentInChildren<Text>().text).ToArray());
        }
    }
}
