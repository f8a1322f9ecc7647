/*
 * Builds the chests and shop part of the main menu: the ad-network objects, the premium menu's tab
 * pages with the gold and chest shops, the chest panel, the daily bonus calendar, the special
 * offer and the offer-chests button. BuildChests makes one inactive holder of templates and hands
 * it to every builder, so each row or tile template is created under it and kept out of sight. The
 * builders find their panels by name under the canvas. Their components get their scene references
 * either through public fields or through SetField with the field's name, and their clicks through
 * ButtonWithLabel, RowButton, RowListen or a direct listener. PremiumTabs fixes the tab order:
 * BuildPremiumTabs picks pages by index from it, so index 0 gets the gold shop, 1 the soft shop
 * and 3 the chest shop.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;
using UnityEngine;
using UnityEngine.UI;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>Chests, daily bonus, offers, in-app shop, ads.</summary>
        static partial void BuildChests(Transform canvas);

        /// <summary>The premium menu's tabs, by the index MainMenuUiTransferManager opens: gold, credits, premium, chests.</summary>
        public static readonly string[] PremiumTabs = { "GoldTab", "CreditsTab", "PremiumTab", "ChestsTab" };

        /// <summary>
        /// Needs children of the canvas named PremiumMenu, ChestBonus, DailyBonus and MainMenu;
        /// Transform.Find returns null for a missing one, and the builder that gets it throws a
        /// NullReferenceException on its first call.
        /// </summary>
        static partial void BuildChests(Transform canvas)
        {
            // The ad objects are built first and get no canvas parent.
            BuildAdNetworks();

            // Clones of the hidden templates below are made by the code; templates stay under this inactive holder.
            Transform templates = Create("Templates", canvas, typeof(RectTransform)).transform;
            // Only the holder is deactivated, so the templates under it are hidden while their own
            // active flags stay as they were created.
            templates.gameObject.SetActive(false);

            // All four builders share the one templates holder. Each gets only the panels it
            // needs.
            BuildPremiumTabs(canvas.Find("PremiumMenu"), templates);
            BuildChestBonus(canvas.Find("ChestBonus"), templates);
            // The canvas is passed as well because the daily bonus checker is placed on the
            // canvas, outside the panel.
            BuildDailyBonus(canvas, canvas.Find("DailyBonus"), templates);
            // The special offer's window goes on the canvas and its widget on the main panel,
            // which is why both are passed.
            BuildSpecialOffer(canvas, canvas.Find("MainMenu"), templates);

            Transform mainPanel = canvas.Find("MainMenu");
            // The offer-chests component is placed on the main panel beside the special offer
            // widget.
            MainMenuUIOfferChests offerChests = Create("OfferChests", mainPanel, typeof(RectTransform), typeof(MainMenuUIOfferChests)).GetComponent<MainMenuUIOfferChests>();
            // The out parameter hands the Open button's own label to _chestValueText, so the value
            // the component writes shows on that button.
            ButtonWithLabel("Open", offerChests.transform, offerChests.OpenChests, out offerChests._chestValueText);
        }

        /// <summary>The ad mediation with its two networks: Unity Ads and AdColony (a standard and a rewarded video zone).</summary>
        private static void BuildAdNetworks()
        {
            // The mediation and its delay timer share one root object with no parent. Each network
            // is a child object of that root.
            GameObject ads = Create("Ads", null, typeof(AdsMediationBehaviour), typeof(AdsMediationDelayTimer));
            GameObject unityAds = Create("UnityAds", ads.transform);
            UnityAdsPartnership unity = unityAds.AddComponent<UnityAdsPartnership>();
            // The networks' settings are private fields, set here by field name; the IDs are used
            // as given.
            SetField(unity, "_androidGameId", "1000000");
            SetField(unity, "_defaultZoneId", "video");
            SetField(unity, "_rewardedZoneId", "rewardedVideo");
            AdColonyPartnership colony = Create("AdColony", ads.transform).AddComponent<AdColonyPartnership>();
            SetField(colony, "_androidGameId", "app-standin");
            var zone = new AdColonyVideoZone();
            zone.zoneName = "video";
            zone.zoneId = "vz-standin";
            var rewarded = new AdColonyVideoZone();
            rewarded.zoneName = "rewardedVideo";
            rewarded.zoneId = "vz-rewarded-standin";
            // Only the second zone sets adType; the first keeps AdColonyVideoZone's default.
            rewarded.adType = AdType.REWARDED;
            // The list holds both zones, the standard one first and the rewarded one second.
            colony._androidAdZonesList = new List<AdColonyVideoZone> { zone, rewarded };
        }

        /// <summary>
        /// The premium menu's tab row. Pages: gold packs with free gold, credits (the shop's soft shop, moved in), premium,
        /// chest shop with the ad chest; the premium page is empty (the shell's premium screen stays where it placed it).
        /// No page is open until a tab is chosen (or MainMenuUiTransferManager opens one).
        /// </summary>
        private static void BuildPremiumTabs(Transform panel, Transform templates)
        {
            // The menu behaviour is added only when it is missing, and before the early return, so
            // a panel that already has tabs still gets one.
            if (panel.GetComponent<MainMenuUiPremiumMenuBehaviour>() == null)
                panel.gameObject.AddComponent<MainMenuUiPremiumMenuBehaviour>();
            // A TabPanel on the panel means the tabs are already built; returning here keeps a
            // second call from adding a second row and pages.
            if (panel.GetComponent<TabPanel>() != null)
                return;
            Transform row = Create("Tabs", panel, typeof(RectTransform)).transform;
            // One tab per PremiumTabs entry, in the same order. The indices 1 and 3 used below
            // depend on that order.
            var tabs = new TabPanel.Tab[PremiumTabs.Length];
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i] = new TabPanel.Tab();
                // Toggles go under the Tabs row. Pages go directly under the panel, next to the
                // row.
                tabs[i].Toggle = Create(PremiumTabs[i], row, typeof(RectTransform), typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
                Label("Text", tabs[i].Toggle.transform).text = PremiumTabs[i];
                // The page name comes from the tab name, for example "GoldTab" becomes "GoldPage".
                tabs[i].Page = Create(PremiumTabs[i].Replace("Tab", "Page"), panel, typeof(RectTransform));
                // Every page starts hidden.
                tabs[i].Page.SetActive(false);
            }
            // The TabPanel is added only after the tab array is complete, and gets it through the
            // private _tabs field.
            SetField(panel.gameObject.AddComponent<TabPanel>(), "_tabs", tabs);

            // Only the open page's shop answers the billing's error.
            panel.Find("SoftShop").SetParent(tabs[1].Page.transform, false);
            BuildInappShop(tabs[0].Page.transform, templates);
            // Index 2, the premium page, stays empty.
            BuildChestShop(tabs[3].Page.transform, templates);
        }

        /// <summary>The gold packs of the in-app offers, and the free gold for an advert.</summary>
        private static void BuildInappShop(Transform page, Transform templates)
        {
            // The shop component sits on the Inapp object. Its free-gold toggle is created beside
            // it on the page, not inside it.
            GameObject root = Create("Inapp", page, typeof(RectTransform));
            InappShopUI shop = root.AddComponent<InappShopUI>();
            shop._freeGoldTab = Create("FreeGoldTab", page, typeof(RectTransform), typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            shop._buttonsContainer = Create("Packs", root.transform, typeof(RectTransform));
            shop._defaultOfferContainer = Create("DefaultOffer", root.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            shop._firsPaymentOfferContainer = Create("FirstPaymentOffer", root.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            // The timer and bonus labels live inside the first-payment container, so they show and
            // hide with it.
            shop._fakeTimerText = Label("Timer", shop._firsPaymentOfferContainer);
            shop._bonusText = Label("Bonus", shop._firsPaymentOfferContainer);
            shop.AdvertTransform = Create("Advert", root.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            Text label;
            // The label's out value is not used. The returned object is renamed FreeGold.
            ButtonWithLabel("FreeGold", shop.AdvertTransform, shop.TryGetFreeGold, out label).name = "FreeGold";
            shop.TimerTransform = Create("AdvertTimer", root.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            shop._timeText = Label("Time", shop.TimerTransform);

            GameObject pack = Create("Pack", templates, typeof(RectTransform), typeof(Image), typeof(Animator), typeof(Button), typeof(InappElementUI));
            InappElementUI element = pack.GetComponent<InappElementUI>();
            element._text = Label("Name", pack.transform);
            element._iconImage = Create("Icon", pack.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            element._realPrice = Label("Price", pack.transform);
            // Each TextGroup call returns the group and sets its Value text, so one call fills
            // both the root field and the value field.
            element._goldRoot = TextGroup("Gold", pack.transform, out element._goldValue);
            element._softRoot = TextGroup("Soft", pack.transform, out element._softValue);
            element._saleGroup = TextGroup("Sale", pack.transform, out element._saleValue);
            // The sale group also gets an OldValue label next to its Value text.
            element._saleOldValue = Label("OldValue", element._saleGroup);
            element._freeGroup = TextGroup("Free", pack.transform, out element._freeValue);
            element._hitGroup = Create("Hit", pack.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            // The pack's click is wired to the shop's HandleElementClicked by name, with this
            // element passed as the argument.
            RowListen(pack, shop, "HandleElementClicked", element);
            shop._templateOptionButton = pack;

            // The gold-for-ads offer: the advert button while adverts may be watched, else the time left.
            GameObject freeGold = Create("FreeGoldOffer", page, typeof(RectTransform), typeof(MainMenuUIGetGoldFromAdsPanel), typeof(MainMenuUiAdvertOffer));
            MainMenuUiAdvertOffer advertOffer = freeGold.GetComponent<MainMenuUiAdvertOffer>();
            advertOffer.AdvertTransform = Create("Advert", freeGold.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            // The Watch button's label goes into _destText.
            ButtonWithLabel("Watch", advertOffer.AdvertTransform, advertOffer.OnTryGetReward, out advertOffer._destText);
            advertOffer.TimerTransform = Create("Timer", freeGold.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            advertOffer._timeText = Label("Time", advertOffer.TimerTransform);
        }

        /// <summary>The chest shop (one row per chest offer) and the advertising chest.</summary>
        private static void BuildChestShop(Transform page, Transform templates)
        {
            // The chest page gets the shop behaviour, the chest shop and its CustomTabs on one
            // object, and _tabs points at those CustomTabs.
            page.gameObject.AddComponent<MainMenuUiShopBehaviour>();
            ChestsShopUI shop = page.gameObject.AddComponent<ChestsShopUI>();
            shop._tabs = page.gameObject.AddComponent<CustomTabs>();
            shop._goldToggle = Create("GoldToggle", page, typeof(RectTransform), typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            shop._chestScroll = Create("ChestScroll", page, typeof(RectTransform)).GetComponent<RectTransform>();

            GameObject row = Create("ChestOffer", templates, typeof(RectTransform), typeof(Image), typeof(ChestShopElementUI));
            ChestShopElementUI element = row.GetComponent<ChestShopElementUI>();
            // soft and gold each fill two fields: the group comes from the return value and the
            // text from the out parameter.
            Text soft, gold, label;
            SetField(element, "_nameText", Label("Name", row.transform));
            SetField(element, "_icon", Create("Icon", row.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            SetField(element, "_softGroup", TextGroup("Soft", row.transform, out soft));
            SetField(element, "_goldGroup", TextGroup("Gold", row.transform, out gold));
            SetField(element, "_softText", soft);
            SetField(element, "_goldText", gold);
            RowButton("Buy", row.transform, element, "OnChestOpen", element);
            SetField(shop, "_chestItemTemplate", element);

            // The ads chest's Play label is discarded. The reload group holds the Time label for
            // the wait before the next play.
            AdsChestBehaviour adsChest = Create("AdsChest", page, typeof(RectTransform), typeof(AdsChestBehaviour)).GetComponent<AdsChestBehaviour>();
            ButtonWithLabel("Play", adsChest.transform, adsChest.OnButtonPlayEvent, out label);
            adsChest._reloadRectTransform = Create("Reload", adsChest.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            adsChest._reloadText = Label("Time", adsChest._reloadRectTransform);

            MainMenuUiAdvertChestOffer chestOffer = Create("AdsChestOffer", page, typeof(RectTransform), typeof(MainMenuUiAdvertChestOffer)).GetComponent<MainMenuUiAdvertChestOffer>();
            chestOffer.AdvertTransform = Create("Advert", chestOffer.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            ButtonWithLabel("Watch", chestOffer.AdvertTransform, chestOffer.OnTryGetReward, out label);
            chestOffer.TimerTransform = Create("Timer", chestOffer.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            chestOffer._timeText = Label("Time", chestOffer.TimerTransform);
        }

        /// <summary>The player's chests (one tile per chest kind, cloned from a template) and the window that shows what a chest dropped.</summary>
        private static void BuildChestBonus(Transform panel, Transform templates)
        {
            // The chest panel gets the same shop behaviour as the chest shop page.
            panel.gameObject.AddComponent<MainMenuUiShopBehaviour>();
            MainMenuUIChestBonusBehaviour chests = panel.gameObject.AddComponent<MainMenuUIChestBonusBehaviour>();
            Text label;
            // The add-chest control is stored as a GameObject, so the behaviour can show or hide
            // it as a whole.
            chests._chestAddChestButton = ButtonWithLabel("AddChest", panel, chests.OpenChestShop, out label).gameObject;
            chests._chestScroll = Create("ChestScroll", panel, typeof(RectTransform)).GetComponent<RectTransform>();
            chests._scrollBar = Create("Scrollbar", panel, typeof(RectTransform), typeof(Scrollbar)).GetComponent<Scrollbar>();

            GameObject tile = Create("Chest", templates, typeof(RectTransform), typeof(Image), typeof(Button), typeof(Animator), typeof(ChestUiItem));
            ChestUiItem item = tile.GetComponent<ChestUiItem>();
            // OnClick is wired with a null argument.
            RowListen(tile, item, "OnClick", null);
            item._chestNameText = Label("Name", tile.transform);
            item._chestCountText = Label("Count", tile.transform);
            item._chestIcon = Create("Icon", tile.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            item._animator = tile.GetComponent<Animator>();
            item._disabledGroup = Create("Disabled", tile.transform, typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            item._openingGroup = Create("Opening", tile.transform, typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
            item._chestOpenTimer = Label("Timer", item._openingGroup.transform);
            // The Skip button is made with no action. Its click is wired to the item's
            // TrySkipOpenTime through RowListen, and its label becomes _chestOpenCost, so the skip
            // cost shows on the button.
            RowListen(ButtonWithLabel("Skip", item._openingGroup.transform, null, out item._chestOpenCost).gameObject, item, "TrySkipOpenTime", item);
            item._chestOpenCostImage = Create("CostIcon", item._openingGroup.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            chests._chestItemTemplate = item;

            GameObject window = Create("ChestWindow", panel, typeof(RectTransform), typeof(Animator), typeof(MainMenuUIChestWindow));
            // The window's component points back to the chest behaviour, which in turn holds the
            // window's rect, animator, icons and texts.
            window.GetComponent<MainMenuUIChestWindow>()._chestBehaviour = chests;
            chests._chestOpenWindow = window.GetComponent<RectTransform>();
            chests._chestOpenAnimation = window.GetComponent<Animator>();
            chests._openedChestIcon = Create("ChestIcon", window.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            chests._chestOpenItemIcon = Create("ItemIcon", window.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            chests._chestOpenItemName = Label("ItemName", window.transform);
            chests._chestOpenItemValue = Label("ItemValue", window.transform);
            chests._chestOpenRestValues = Label("Rest", window.transform);
            ButtonWithLabel("Open", window.transform, chests.OpenSelectedChest, out label);
            ButtonWithLabel("Close", window.transform, chests.CloseChest, out label);
            // The window is hidden only after its children and buttons are built.
            window.SetActive(false);
        }

        /// <summary>The daily bonus calendar (one tile per day, cloned from a template), its double-for-an-advert button and the checker that opens it.</summary>
        private static void BuildDailyBonus(Transform canvas, Transform panel, Transform templates)
        {
            MainMenuUiDailyBonusBehaviour daily = panel.gameObject.AddComponent<MainMenuUiDailyBonusBehaviour>();
            daily._scrollRect = Create("Scroll", panel, typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
            daily._scrollView = Create("Days", daily._scrollRect.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            daily._scrollBar = Create("Scrollbar", panel, typeof(RectTransform), typeof(Scrollbar)).GetComponent<Scrollbar>();
            Text label;
            daily._doubleButton = ButtonWithLabel("Double", panel, daily.TryGetDoubleReward, out label);

            GameObject tile = Create("Day", templates, typeof(RectTransform), typeof(Image), typeof(Button), typeof(Animator), typeof(MainMenuUiDailyBonusScrollItem));
            MainMenuUiDailyBonusScrollItem item = tile.GetComponent<MainMenuUiDailyBonusScrollItem>();
            // A day tile's click goes to the panel behaviour's TryClaimRewardByItem with the
            // tile's item, not to the item itself.
            RowListen(tile, daily, "TryClaimRewardByItem", item);
            item._background = tile.GetComponent<Image>();
            item._itemImage = Create("Icon", tile.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            item._dayText = Label("Day", tile.transform);
            item._itemName = Label("Name", tile.transform);
            item._itemCount = Label("Count", tile.transform);
            item._checkedGameObject = Create("Checked", tile.transform, typeof(RectTransform), typeof(Image));
            // The checked mark starts hidden.
            item._checkedGameObject.SetActive(false);
            daily._itemReference = item;

            // The checker is placed on the canvas, outside the daily panel, and holds the daily
            // behaviour it works with.
            Create("DailyBonusChecker", canvas, typeof(MainMenuUiDialyBonusChecker)).GetComponent<MainMenuUiDialyBonusChecker>()._mainMenuDialyBonus = daily;
        }

        /// <summary>The special offer's widget on the main panel and its window (rewards cloned from a template).</summary>
        private static void BuildSpecialOffer(Transform canvas, Transform mainPanel, Transform templates)
        {
            GameObject windowObject = Create("SpecialOfferWindow", canvas, typeof(RectTransform), typeof(SpecialOfferUI));
            SpecialOfferUI window = windowObject.GetComponent<SpecialOfferUI>();
            // The window's references are private, so each is set by field name.
            SetField(window, "_messageText", Label("Message", windowObject.transform));
            Text accept, label;
            ButtonWithLabel("Buy", windowObject.transform, window.OnClick, out accept);
            SetField(window, "_acceptButtonText", accept);
            ButtonWithLabel("Close", windowObject.transform, window.OnCloseClick, out label);
            SetField(window, "_timerText", Label("Timer", windowObject.transform));
            SetField(window, "_previousPriceText", Label("OldPrice", windowObject.transform));
            SetField(window, "_discountPercentText", Label("Discount", windowObject.transform));
            SetField(window, "_offerListContainer", Create("Rewards", windowObject.transform, typeof(RectTransform)));
            GameObject reward = Create("Reward", templates, typeof(RectTransform), typeof(SpecialOfferUIElement));
            SpecialOfferUIElement element = reward.GetComponent<SpecialOfferUIElement>();
            SetField(element, "_label", Label("Label", reward.transform));
            SetField(element, "_largeImage", Create("Image", reward.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            SetField(element, "_smallIcon", Create("Icon", reward.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            SetField(window, "_offerElementTemplate", reward);
            // The window starts hidden. The widget holds it through _specialOfferWindow.
            windowObject.SetActive(false);

            GameObject widgetObject = Create("SpecialOffer", mainPanel, typeof(RectTransform), typeof(Image), typeof(Button), typeof(SpecialOfferWidgetUI));
            SpecialOfferWidgetUI widget = widgetObject.GetComponent<SpecialOfferWidgetUI>();
            widget._icon = widgetObject.GetComponent<Image>();
            widget._header = Label("Header", widgetObject.transform);
            widget._info = Label("Timer", widgetObject.transform);
            widget._specialOfferWindow = window;
            // The widget's click is added straight to its Button's onClick, not through RowListen.
            widgetObject.GetComponent<Button>().onClick.AddListener(widget.OnClick);
        }

        /// <summary>A group object with one text in it.</summary>
        private static RectTransform TextGroup(string name, Transform parent, out Text text)
        {
            // Example: TextGroup("Gold", pack.transform, out element._goldValue) makes Gold under
            // the pack with a Value text under Gold, returns Gold's RectTransform and sets
            // _goldValue to that text.
            RectTransform group = Create(name, parent, typeof(RectTransform)).GetComponent<RectTransform>();
            text = Label("Value", group);
            return group;
        }
    }
}
