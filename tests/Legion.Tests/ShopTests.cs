using System;
using System.Linq;
using System.Text.Json.Nodes;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;
using LegionPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Legion.Tests
{
    /// <summary>
    /// Every class in the "Program" collection shares one ProgramFixture, and xUnit runs the tests
    /// of one collection one after another, which the static engine state relies on.
    /// </summary>
    [Collection("Program")]
    public class ShopTests
    {
        private readonly ProgramFixture _program;

        /// <summary>
        /// xUnit builds a new instance for each test, so ResetEngine runs before every test and no
        /// test sees an earlier test's objects, prefs or profile changes.
        /// </summary>
        public ShopTests(ProgramFixture program)
        {
            _program = program;
            _program.ResetEngine();
        }

        /// <summary>
        /// Switches the menu state directly, without the buttons, then runs three frames so the new
        /// panel is active before anything is looked up in it.
        /// </summary>
        private static void Open(MainMenuUiState.UserInterfaceState state)
        {
            UnityEngine.Object.FindObjectOfType<MainMenuUiState>().ChangeState(state);
            EngineLoop.RunFrames(3);
        }

        /// <summary>
        /// Fails with the path if the object is not active within the RunUntil limit of 100. One
        /// more frame runs before the click, and three after it so the click's effects show.
        /// </summary>
        private static void Click(string path)
        {
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find(path) != null, 100), "no active " + path);
            EngineLoop.RunFrame();
            Commands.Click(GameObject.Find(path));
            EngineLoop.RunFrames(3);
        }

        /// <summary>The shown rows of the active list under the panel.</summary>
        private static T[] Rows<T>(string panel) where T : MainMenuUiScrollViewItem
        {
            // Rows whose own object is inactive are not counted, so the array holds only what the
            // player sees.
            return GameObject.Find("Canvas/" + panel + "/ScrollView/Content").GetComponentsInChildren<T>()
                .Where(row => row.gameObject.activeSelf).ToArray();
        }

        private static void SelectRow(string name)
        {
            // Single fails the test when no row, or more than one row, carries the name.
            MainMenuUiWeaponShopScrollItem row = Rows<MainMenuUiWeaponShopScrollItem>("WeaponShop").Single(r => r.Item.GetName() == name);
            Commands.Click(row.gameObject);
            EngineLoop.RunFrames(3);
        }

        /// <summary>
        /// Gives an empty string when no plain message box is open, so tests can compare texts
        /// without a null check.
        /// </summary>
        private static string Message()
        {
            GameObject message = GameObject.Find("Canvas/MessageBox/Root/Message/Message");
            return message != null ? message.GetComponent<Text>().text : string.Empty;
        }

        /// <summary>
        /// This edits only the servers' copy: the client sees the change only when it next loads
        /// the profile.
        /// </summary>
        private void ChangeStoredProfile(Action<JsonObject> change)
        {
            _program.Servers.Store.UpdateProfile(change);
        }

        private static Text Label(string path)
        {
            return GameObject.Find(path).GetComponent<Text>();
        }

        /// <summary>Inventory, then one of its slots: the shop opens on that slot's items.</summary>
        private static void OpenShopAt(string slot)
        {
            Open(MainMenuUiState.UserInterfaceState.Inventory);
            Click("Canvas/Inventory/" + slot);
        }

        private static WeaponRentElement[] RentRows()
        {
            // The offers shown after Buy: one row per way of getting the selected item.
            return GameObject.Find("Canvas/WeaponShop/Rent/Offers").GetComponentsInChildren<WeaponRentElement>();
        }

        /// <summary>The rent form's row: a tap on it buys its offer.</summary>
        private static void BuyRentRow(WeaponRentElement row)
        {
            Commands.Click(row.gameObject);
            EngineLoop.RunFrames(3);
        }

        private static void SelectCustomization(Func<MainMenuUiWeaponCustomizationScrollViewItem, bool> which)
        {
            Commands.Click(Rows<MainMenuUiWeaponCustomizationScrollViewItem>("WeaponCustomization").Single(which).gameObject);
            EngineLoop.RunFrames(3);
        }

        private static WeaponCustomizationBehaviour Preview()
        {
            // The weapon model that the customization screen currently shows, with the gadgets and
            // camouflage the player is trying.
            return WeaponCustomizationController.GetInstance().CurrentWeaponCustomizationBehaviour;
        }

        [Fact]
        public void BuyingAWeaponForSoftMoneyMakesItOwned()
        {
            // The stored profile starts with 5000 credits; the UZI, weapon id 3, costs 1500
            // credits, so the client and the server must both end at 3500.
            Model model = _program.SignIn();
            OpenShopAt("Primary");
            Assert.Equal(new[] { "AK12", "M870", "SVD", "UZI" }, Rows<MainMenuUiWeaponShopScrollItem>("WeaponShop").Select(r => r.Item.GetName()).OrderBy(n => n));

            SelectRow("UZI");
            Click("Canvas/WeaponShop/Buy");
            // The UZI has a single offer, a permanent purchase, so Single fails if the rent form
            // lists more.
            BuyRentRow(RentRows().Single());

            Assert.True(EngineLoop.RunUntil(() => model.Profile.HaveWeapon(3), 300));
            Assert.Equal(5000 - 1500, model.Profile.SoftMoney);
            Assert.Equal(3500, (int)_program.Servers.Store.Profile["soft"]);
            EngineLoop.RunFrames(3);
            // Message boxes show their text keys, so the success box is recognised by its key.
            Assert.Equal("BuyProcessSuccesDescription", Message());
        }

        [Fact]
        public void TooLittleGoldShowsTheRefusalAndSendsNothing()
        {
            // Set before sign-in, so the client itself knows that 100 credits are too few and
            // refuses without asking the server.
            ChangeStoredProfile(p => p["soft"] = 100);
            Model model = _program.SignIn();
            OpenShopAt("Primary");
            SelectRow("UZI");
            Click("Canvas/WeaponShop/Buy");
            BuyRentRow(RentRows().Single());
            EngineLoop.RunFrames(20);

            Assert.Equal("NoEnoughtMoney", Label("Canvas/MessageBox/Root/AcceptCancel/Header").text);
            // Replacing commas makes the check hold whether the price is formatted as "1,500" or
            // "1 500".
            Assert.Contains("1 500", Label("Canvas/MessageBox/Root/AcceptCancel/Message").text.Replace(",", " "));
            Assert.False(model.Profile.HaveWeapon(3));
            // The server's profile has no entry for weapon 3, so no purchase reached it.
            Assert.Null(_program.Servers.Store.Profile["weapons"]["3"]);
        }

        [Fact]
        public void RentingShowsTheRentPeriods()
        {
            Model model = _program.SignIn();
            OpenShopAt("Primary");
            SelectRow("SVD");
            Click("Canvas/WeaponShop/Buy");
            WeaponRentElement[] rows = RentRows();
            // The SVD offers an hour, a day and a permanent purchase, in that order.
            Assert.Equal(new[] { "RentItemOn <size=25><color=#ffba00>1</color></size> hour1", "RentItemOn <size=25><color=#ffba00>1</color></size> day1", "BuyItemForever" },
                rows.Select(r => r._annotation.text));

            // The hour costs 300 credits: 5000 - 300 = 4700 is left, and the weapon is owned but
            // marked as rented.
            BuyRentRow(rows[0]);
            Assert.True(EngineLoop.RunUntil(() => model.Profile.HaveWeapon(4), 300));
            Assert.True(model.Profile.GetWeapon(4).IsRented);
            Assert.Equal(5000 - 300, model.Profile.SoftMoney);
            EngineLoop.RunFrames(3);
            // Closing the purchase box brings up the next box in the queue, the gadgets notice.
            Click("Canvas/MessageBox/Root/Message/Ok");
            Assert.Equal("GadgetsNotificationMessage", Message());
            // The rent timer shows a full hour, or 59 minutes and some seconds if a second has
            // already passed since the purchase.
            Assert.Matches(@"^(1:00:00|59:\d\d)$", Label("Canvas/WeaponShop/Time/Text").text);
        }

        [Fact]
        public void KitArmorAndHelmetChangesAreSaved()
        {
            // Copies weapon 2's stored entry under id 3 before sign-in, so the UZI is already
            // owned and can be equipped without buying it.
            ChangeStoredProfile(p => p["weapons"]["3"] = p["weapons"]["2"].DeepClone());
            Model model = _program.SignIn();

            OpenShopAt("Primary");
            SelectRow("UZI");
            Click("Canvas/WeaponShop/Equip");
            // Waits until kit 0's primary slot holds weapon 3; the inventory's Primary label then
            // names it.
            Assert.True(EngineLoop.RunUntil(() => model.Profile.GetKitWeapon(0, WeaponSlot.Primary) == 3, 300));
            EngineLoop.RunFrames(3);
            Assert.Equal("Weapons/WeaponNameUZI", Label("Canvas/Inventory/Primary/Name").text);

            Click("Canvas/Inventory/Armor");
            // Choosing "no_item" and then Equip takes the armor off. Vest (id 31) is equipped
            // again afterwards, and the same is done with the helmet (id 41).
            SelectRow("no_item");
            Click("Canvas/WeaponShop/Equip");
            Assert.True(EngineLoop.RunUntil(() => !model.Profile.HasArmor(), 300));
            Click("Canvas/Inventory/Armor");
            SelectRow("Vest");
            Click("Canvas/WeaponShop/Equip");
            Assert.True(EngineLoop.RunUntil(() => model.Profile.HasArmor() && model.Profile.EquippedArmor.Id == 31, 300));

            Click("Canvas/Inventory/Helmet");
            SelectRow("no_item");
            Click("Canvas/WeaponShop/Equip");
            Assert.True(EngineLoop.RunUntil(() => model.Profile.HelmetId == 0, 300));
            Click("Canvas/Inventory/Helmet");
            SelectRow("Helmet");
            Click("Canvas/WeaponShop/Equip");
            Assert.True(EngineLoop.RunUntil(() => model.Profile.HelmetId == 41, 300));
            // The helmet choice must also reach the servers' stored profile, not only the client.
            Assert.Equal(41, (int)_program.Servers.Store.Profile["helmet_id"]);
        }

        [Fact]
        public void ATapOnABlockedKitBuysItForGold()
        {
            Model model = _program.SignIn();
            Open(MainMenuUiState.UserInterfaceState.Inventory);
            // Kit 2 starts locked. Its row, index 2 in the inventory list, asks for gold when
            // tapped, and Ok buys it.
            Assert.False(model.Profile.HaveKit(2));
            Commands.Click(Rows<MainMenuUiWeaponInventoryScrollItem>("Inventory")[2].gameObject);
            Click("Canvas/MessageBox/Root/MessageChoose/Ok");
            Assert.True(EngineLoop.RunUntil(() => model.Profile.HaveKit(2), 300));
            // All 50 gold goes on the kit, leaving 0.
            Assert.Equal(50 - 50, model.Profile.HardMoney);
            // The bought offer leaves the list: the next kit is offered at its own price.
            EngineLoop.RunFrames(3);
            Assert.Equal(4, Rows<MainMenuUiWeaponInventoryScrollItem>("Inventory").Length);
            Commands.Click(Rows<MainMenuUiWeaponInventoryScrollItem>("Inventory")[3].gameObject);
            const string ask = "Canvas/MessageBox/Root/MessageChoose/Message";
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find(ask) != null, 100));
            // The next locked kit, now at row index 3, asks for 100.
            Assert.Contains("100", GameObject.Find(ask).GetComponent<Text>().text);
        }

        [Fact]
        public void GadgetAndCamouflageFollowThePreviewAndAreSaved()
        {
            // Camouflage 22 is added to AK12's bought list before sign-in, so choosing it later
            // needs no purchase.
            ChangeStoredProfile(p => p["weapons"]["2"]["bought_camouflage"].AsArray().Add(22));
            Model model = _program.SignIn();
            OpenShopAt("Primary");
            SelectRow("AK12");

            Click("Canvas/WeaponShop/CustomizeGrip");
            SelectCustomization(row => row.Gadget.Name == "Grip");
            // The preview shows the grip (gadget 12) in its holder as soon as its row is chosen,
            // before any purchase.
            Assert.Equal(12, Preview()._holderGadget[0].Gadget.Id);
            Click("Canvas/WeaponCustomization/Buy");
            Click("Canvas/MessageBox/Root/MessageChoose/Ok");
            Assert.True(EngineLoop.RunUntil(() => model.Profile.GetWeapon(2).HaveGadget(12), 300));
            Click("Canvas/WeaponCustomization/Back");
            // Going back saves the bought grip as equipped.
            Assert.True(EngineLoop.RunUntil(() => model.Profile.GetWeapon(2).EquippedGatgets.Contains(12), 300));

            Open(MainMenuUiState.UserInterfaceState.WeaponShop);
            Click("Canvas/WeaponShop/CustomizeCamo");
            // The camouflage is already owned, so choosing it and going back is enough to save it.
            SelectCustomization(row => row.Camouflage.Id == 22);
            Assert.Equal(22, Preview()._camouflage.Camouflage.Id);
            Click("Canvas/WeaponCustomization/Back");
            Assert.True(EngineLoop.RunUntil(() => model.Profile.GetWeapon(2).Camouflage == 22, 300));
            // Gadget 11, already equipped from the stored profile, stays equipped next to the new
            // grip 12.
            Assert.Equal(new[] { 11, 12 }, model.Profile.GetWeapon(2).EquippedGatgets.OrderBy(g => g));
        }

        [Fact]
        public void ItemPacksAndTheSoftShopListTheirOffers()
        {
            Model model = _program.SignIn();
            Open(MainMenuUiState.UserInterfaceState.PremiumMenu);
            EngineLoop.RunFrames(3);
            // The item packs' cost labels, in list order.
            Assert.Equal(new[] { "25", "1500" }, GameObject.Find("Canvas/PremiumMenu/ItemPacks/List").GetComponentsInChildren<ItemPackElementUi>()
                .Select(pack => pack.transform.Find("Cost").GetComponent<Text>().text));
            // The throwable count before the purchase, so the check below holds whatever count the
            // profile starts with.
            int grenades = model.Profile.GetItemProfile(7, WeaponSlot.Throwable).Count;
            // Buys pack 2 through the shop behaviour's own request, without a click, and then
            // waits for its 1500-credit charge.
            GameObject.Find("Canvas/PremiumMenu/ItemPacks").GetComponent<MainMenuUiShopBehaviour>().BuyItemRequest(model.Shop.GetItemPackOffer(2));
            Assert.True(EngineLoop.RunUntil(() => model.Profile.SoftMoney == 5000 - 1500, 300));
            // The grenade pack gives three of each throwable it holds.
            Assert.Equal(grenades + 3, model.Profile.GetItemProfile(7, WeaponSlot.Throwable).Count);
            // Throwable 9 is checked as an absolute count: 5 after the pack.
            Assert.Equal(5, model.Profile.GetItemProfile(9, WeaponSlot.Throwable).Count);

            Click("Canvas/PremiumMenu/Tabs/CreditsTab");
            InappElementUI[] offers = GameObject.Find("Canvas/PremiumMenu/CreditsPage/SoftShop/Offers").GetComponentsInChildren<InappElementUI>();
            // Comma separators are replaced for the same reason as in the refusal test: the number
            // format may use either separator.
            Assert.Equal(new[] { "+ 1 000", "+ 5 000", "+ 12 000" }, offers.Select(o => o._softValue.text.Replace(",", " ")));
            Commands.Click(offers[0].gameObject);
            // The store stand-in answers unpaid: the shop shows the payment's failure.
            Assert.True(EngineLoop.RunUntil(() => Message().StartsWith("payment_failed"), 300));
            // The credits stay where the pack purchase left them, 5000 - 1500 = 3500, because the
            // failed payment adds nothing.
            Assert.Equal(3500, model.Profile.SoftMoney);
        }

        [Fact]
        public void MenuTutorialRunsItsStepsInOrder()
        {
            // Stored step 1, set before sign-in, starts the menu tutorial at its first part.
            ChangeStoredProfile(p => p["tutorial_step"] = 1);
            Model model = _program.SignIn();
            // Reads the step from the servers' stored profile, so each check proves that the step
            // was saved and not just shown.
            Func<int> storedStep = () => (int)_program.Servers.Store.Profile["tutorial_step"];

            Func<string> prompt = () => Label("Canvas/TutorialPrompt/Text").text;

            Open(MainMenuUiState.UserInterfaceState.Inventory);
            Click("Canvas/Inventory/Primary");
            // Each prompt is checked right after the action that should advance it, so a step
            // taken out of order fails at that point.
            Assert.Equal("Tutorial/ChooseWeapon", prompt());
            SelectRow("UZI");
            Assert.Equal("Tutorial/BuyWeapon", prompt());
            Click("Canvas/WeaponShop/Buy");
            BuyRentRow(RentRows().Single());
            Assert.True(EngineLoop.RunUntil(() => model.Profile.HaveWeapon(3), 300));
            Click("Canvas/MessageBox/Root/Message/Ok");
            Assert.Equal("Tutorial/OpenCustomization", prompt());
            Click("Canvas/WeaponShop/CustomizeSight");
            // CCO is the sight the tutorial asks for; buying it must give weapon 3 gadget 11.
            SelectCustomization(row => row.Gadget.Name == "CCO");
            Assert.Equal("Tutorial/InstallGadget", prompt());
            Click("Canvas/WeaponCustomization/Buy");
            Click("Canvas/MessageBox/Root/MessageChoose/Ok");
            Assert.True(EngineLoop.RunUntil(() => model.Profile.GetWeapon(3).HaveGadget(11), 300));
            Click("Canvas/MessageBox/Root/Message/Ok");
            Click("Canvas/WeaponCustomization/Back");
            Open(MainMenuUiState.UserInterfaceState.Inventory);
            Click("Canvas/Inventory/Back");
            // Leaving the inventory by Back ends the weapon part and saves step 2.
            Assert.True(EngineLoop.RunUntil(() => storedStep() == 2, 300));

            Open(MainMenuUiState.UserInterfaceState.Multiplayer);
            // Merely opening the multiplayer panel saves step 3.
            Assert.True(EngineLoop.RunUntil(() => storedStep() == 3, 300));

            Open(MainMenuUiState.UserInterfaceState.ChestBonus);
            Assert.Equal("Tutorial/OpenBasicChest", prompt());
            // The free chest is opened through the Quark client directly, not through a click; the
            // wait ends when the free chest is no longer ready.
            model.Quark.OpenChestFree(0);
            Assert.True(EngineLoop.RunUntil(() => !model.Profile.IsFreeChestReady, 300));
            Open(MainMenuUiState.UserInterfaceState.PremiumMenu);
            Open(MainMenuUiState.UserInterfaceState.MainMenu);
            // Returning to the main menu after the chest saves step 4, and the finishing message
            // follows.
            Assert.True(EngineLoop.RunUntil(() => storedStep() == 4, 300));
            EngineLoop.RunFrames(3);
            Assert.Equal("Tutorial/TutorialFinishDescription", Message());
        }

        [Fact]
        public void ARefusedPurchaseEndsWithoutTheSuccessMessage()
        {
            Model model = _program.SignIn();
            // The server's gold is gone, the client's copy still shows enough.
            ChangeStoredProfile(p => p["soft"] = 100);
            var errors = new System.Collections.Generic.List<CaltaTix.Legion.Quark.QuarkError>();
            // Collects each exchange error the Model raises, so the refusal's code can be checked.
            model.ExchangeError += (error, text) => errors.Add(error);
            OpenShopAt("Primary");
            SelectRow("UZI");
            Click("Canvas/WeaponShop/Buy");
            BuyRentRow(RentRows().Single());
            Assert.True(EngineLoop.RunUntil(() => errors.Count > 0, 300));
            Assert.Equal(CaltaTix.Legion.Quark.QuarkError.CannotPurchase, errors[0]);

            // A later profile update is not taken for the purchase's success.
            model.Quark.LoadProfile();
            // Waits until the reloaded profile shows the server's 100 credits.
            Assert.True(EngineLoop.RunUntil(() => model.Profile.SoftMoney == 100, 300));
            EngineLoop.RunFrames(5);
            // The purchase's success message must not appear even though a profile update did
            // arrive.
            Assert.NotEqual("BuyProcessSuccesDescription", Message());
            Assert.False(model.Profile.HaveWeapon(3));
        }

        [Fact]
        public void AGadgetNeedingAnotherIsRefusedAndAnUnownedChoiceIsNotSaved()
        {
            Model model = _program.SignIn();
            OpenShopAt("Primary");
            SelectRow("AK12");
            Click("Canvas/WeaponShop/CustomizeCage");
            // The extended magazine, gadget 14, needs another gadget first, so its purchase is
            // refused with the unlock text.
            SelectCustomization(row => row.Gadget.Name == "ExtendedMag");
            Assert.Equal(14, Preview()._cageGadget[0].Gadget.Id);
            Click("Canvas/WeaponCustomization/Buy");
            Click("Canvas/MessageBox/Root/MessageChoose/Ok");
            Assert.StartsWith("ForUnlockGadgetDesc", Message());

            Click("Canvas/WeaponCustomization/Back");
            EngineLoop.RunFrames(20);
            // After Back, the unbought gadget leaves the preview, and the equipped gadgets,
            // credits and server's bought list are unchanged.
            Assert.Null(Preview()._cageGadget[0].Gadget);
            Assert.Equal(new[] { 11 }, model.Profile.GetWeapon(2).EquippedGatgets);
            Assert.Equal(5000, model.Profile.SoftMoney);
            Assert.Equal(new[] { 11 }, _program.Servers.Store.Profile["weapons"]["2"]["bought_gadgets"].AsArray().Select(g => (int)g));
        }

        [Fact]
        public void TheGrenadeSlotListsTheOwnedThrowablesWithTheirKillsAndEquipsC4()
        {
            Model model = _program.SignIn();
            OpenShopAt("Grenade");
            // The grenade slot lists the four throwables the profile owns.
            Assert.Equal(new[] { "C4", "ContactGrenade", "F1", "Flashbang" }, Rows<MainMenuUiWeaponShopScrollItem>("WeaponShop").Select(r => r.Item.GetName()).OrderBy(n => n));
            // The kills label reads 2, and no message box is open.
            Assert.Equal("2", Label("Canvas/WeaponShop/Kills/Count").text);
            Assert.Equal(string.Empty, Message());

            SelectRow("C4");
            Click("Canvas/WeaponShop/Equip");
            Assert.True(EngineLoop.RunUntil(() => model.Profile.GetKitWeapon(0, WeaponSlot.Throwable) == 8, 300));
            // On the server, C4 (id 8) lands at index 2 of kit 0's weapons array, the throwable
            // slot.
            Assert.Equal(8, (int)_program.Servers.Store.Profile["kits"][0]["weapons"][2]);
            EngineLoop.RunFrames(3);
            Assert.Equal("Weapons/WeaponNameC4", Label("Canvas/Inventory/Grenade/Name").text);
        }

        [Fact]
        public void ARepairChargesTheWornSharePriceItShowed()
        {
            Model model = _program.SignIn();
            OpenShopAt("Primary");
            SelectRow("SVD");
            // The SVD shows no repair button; the AK12 does.
            Assert.Null(GameObject.Find("Canvas/WeaponShop/Breakable/Repair"));
            SelectRow("AK12");
            Click("Canvas/WeaponShop/Breakable/Repair");
            // Durability 0.9 of a 200 credit repair: ceil(0.1 x 200) in floats.
            Assert.Contains("<size=40>21</size>", Label("Canvas/MessageBox/Root/MessageChoose/Message").text);
            Click("Canvas/MessageBox/Root/MessageChoose/Ok");
            Assert.True(EngineLoop.RunUntil(() => model.Profile.GetWeapon(2).Durability == 1f, 300));
            // The repair charges exactly the 21 credits it showed and brings the durability back
            // to 1.
            Assert.Equal(5000 - 21, model.Profile.SoftMoney);
        }

        [Fact]
        public void TheEnergyResetAndTheClanGrantWhatTheySell()
        {
            // Stored before sign-in: clan_id 0 and 12 000 credits, enough for the clan's 10 000.
            ChangeStoredProfile(p =>
            {
                p["clan_id"] = 0;
                p["soft"] = 12000;
            });
            Model model = _program.SignIn();

            // The booster panel's reset (5 gold): the booster runs from now.
            Click("Canvas/MainMenu/Bonus/Reset");
            Click("Canvas/MessageBox/Root/MessageChoose/Ok");
            Assert.True(EngineLoop.RunUntil(() => model.Profile.Timers.TimeBooster.IsActive, 300));
            // The reset takes 5 gold: 50 - 5 = 45.
            Assert.Equal(45, model.Profile.HardMoney);
            EngineLoop.RunFrames(3);
            // The booster timer shows a full hour, or 59 minutes and some seconds if a second has
            // already passed.
            Assert.Matches(@"^(1:00:00|0:59:\d\d)$", Label("Canvas/MainMenu/Bonus/Active/Timer/Text").text);

            // Creating a clan buys it first (10 000 credits), then creates it.
            Open(MainMenuUiState.UserInterfaceState.Clans);
            // The clan list comes first (any data update would count as the purchase's end).
            Assert.True(EngineLoop.RunUntil(() => GameObject.Find("Canvas/Clans/ClanList/List/Clan(Clone)") != null, 300));
            Click("Canvas/Clans/Tabs/CreateClanTab");
            // EndEdit stands in for the player typing into the field and finishing the edit.
            GameObject.Find("Canvas/Clans/CreateClan/Name").GetComponent<InputField>().EndEdit("Buyers");
            GameObject.Find("Canvas/Clans/CreateClan/Tag").GetComponent<InputField>().EndEdit("BY");
            Click("Canvas/Clans/CreateClan/Create");
            Click("Canvas/MessageBox/Root/MessageChoose/Ok");
            Assert.True(EngineLoop.RunUntil(() => model.IsInClan(), 300));
            // The clan purchase takes 10 000 credits: 12 000 - 10 000 = 2000.
            Assert.Equal(2000, model.Profile.SoftMoney);
        }

        [Fact]
        public void AnItemAboveThePlayersLevelShowsItsLevelInsteadOfBuy()
        {
            _program.SignIn();
            OpenShopAt("Armor");
            SelectRow("HeavyVest");
            // HeavyVest is above the player's level: Buy is hidden and the required level, 4, is
            // shown instead. Vest shows no level panel.
            Assert.Null(GameObject.Find("Canvas/WeaponShop/Buy"));
            Assert.Equal("4", Label("Canvas/WeaponShop/RequiredLevel/Level").text);
            SelectRow("Vest");
            Assert.Null(GameObject.Find("Canvas/WeaponShop/RequiredLevel"));
        }
    }
}
