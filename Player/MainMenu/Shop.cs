/*
 * Registers the menu's weapon, gadget and item models, then builds the shop side of the main menu:
 * the customization camera and background, the weapon shop with its rent form, the customization
 * and inventory panels, the soft-currency shop and item packs, and the first-run tutorial.
 * BuildShop calls AddWeaponPrefabs first, then builds the scene objects and panels in an order the
 * later steps depend on. The shop and customization builders find CustomizationBackground by name,
 * and the tutorial finds buttons and slots by the names earlier builders gave them. ScrollList and
 * NewSliderGroup are shared builders for row lists and stat bars, Step packs one tutorial step,
 * and AddViewData fills a holder's currency and weapon views.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Gatgets;
using CaltaTix.Legion.MainMenu.Tutorial;
using CaltaTix.Legion.UI;
using UnityEngine;
using UnityEngine.UI;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>Weapon shop, inventory, kits, customization, the menu tutorial.</summary>
        static partial void BuildShop(Transform canvas);

        /// <summary>The weapons' view settings the scene lists (PrefabName = the static data's weapon name).</summary>
        private static readonly string[] WeaponNames = { "Glock", "AK12", "UZI", "SVD", "M870", "Knife", "F1", "C4", "Flashbang", "ContactGrenade" };

        /// <summary>The throwables among them: their models throw, they do not shoot.</summary>
        private static readonly string[] ThrowableNames = { "F1", "C4", "Flashbang", "ContactGrenade" };

        /// <summary>
        /// The gadget models registered under Gadgets/ in the resources, one per name.
        /// </summary>
        private static readonly string[] GadgetNames = { "CCO", "Grip", "Silencer", "ExtendedMag" };

        static partial void BuildShop(Transform canvas)
        {
            // Registration runs before any scene object or panel is built.
            AddWeaponPrefabs();

            // The weapon on show: the customization controller turns the loaded weapon model before its camera.
            Create("CustomizationCamera", null, typeof(Camera), typeof(ProFlareBatch), typeof(WeaponCustomizationCamera));
            // WeaponCustomization and CustomizationBackground are scene-root objects, not canvas
            // children. Both builders below find the background with GameObject.Find, so it must
            // exist, and be active, before they run.
            Create("WeaponCustomization", null, typeof(WeaponCustomizationController), typeof(WeaponCustomizationWeaponTransformBehaviour));
            Create("CustomizationBackground", null, typeof(MeshRenderer), typeof(MainMenuBackground));

            BuildWeaponShop(canvas.Find("WeaponShop"));
            BuildCustomization(canvas.Find("WeaponCustomization"));
            BuildInventory(canvas.Find("Inventory"));
            // The preview panel gets only its behaviour; no children are built for it here.
            canvas.Find("WeaponPreview").gameObject.AddComponent<MainMenuUiWeaponPreviewBehaviour>();
            BuildPremiumShops(canvas.Find("PremiumMenu"));
            // The tutorial runs last because it looks up panels and buttons that the builders
            // above named.
            BuildMenuTutorial(canvas);
        }

        /// <summary>The view data holder's currency views and weapon view settings, where none are set yet.</summary>
        private static void AddViewData(ViewDataHolder holder)
        {
            // One view per ShopCurrency value, added only when the holder has none for that
            // currency. Existing views are kept, and a second call adds nothing.
            foreach (ShopCurrency currency in Enum.GetValues(typeof(ShopCurrency)))
            {
                if (!holder._currencies.Exists(view => view._currency == currency))
                {
                    var view = new CurrencyView();
                    // The view's name is the enum value's name, for example Soft.
                    view._name = currency.ToString();
                    view._currency = currency;
                    view._icon = Sprite.Create(null, new Rect(), Vector2.zero);
                    // The icon is named after its currency, so Soft gives SoftIcon; the reward
                    // icon is the same sprite object, not a copy.
                    view._icon.name = currency + "Icon";
                    view._rewardIcon = view._icon;
                    // Soft is white; every other currency gets the same tint of (1, 0.8, 0.4).
                    view._color = currency == ShopCurrency.Soft ? Color.white : new Color(1f, 0.8f, 0.4f);
                    holder._currencies.Add(view);
                }
            }
            foreach (string name in WeaponNames)
            {
                // Weapon views are matched by PrefabName. A missing one is added with only its
                // name set.
                if (!holder._weaponViews.Exists(view => view.PrefabName == name))
                {
                    var view = new WeaponViewSettings();
                    view.PrefabName = name;
                    holder._weaponViews.Add(view);
                }
            }
        }

        /// <summary>
        /// The models the menu shows, unless a builder that gives them is registered already: the
        /// weapons (Resources/Weapon/Name: the shooter or throwable with its customization points), the gadgets
        /// (Resources/Gadgets/Name) and the items, armors and personal items with their view settings.
        /// </summary>
        private static void AddWeaponPrefabs()
        {
            foreach (string name in WeaponNames)
            {
                // Per-iteration copies, so each registered builder creates its own weapon name and
                // behaviour type rather than the last loop value.
                string weaponName = name;
                // Names found in ThrowableNames get the throwable behaviour, for example F1 or C4;
                // the rest, such as AK12, get the shooter behaviour.
                Type behaviour = Array.IndexOf(ThrowableNames, name) >= 0 ? typeof(WeaponThrowableBehaviour) : typeof(WeaponShooterBehaviour);
                // The builder is registered only if the model already loadable at Weapon/Name
                // lacks WeaponCustomizationBehaviour. It makes an object carrying the weapon
                // behaviour and that component.
                AddPrefab("Weapon/" + name, typeof(WeaponCustomizationBehaviour), () =>
                {
                    GameObject weapon = new GameObject(weaponName, behaviour, typeof(WeaponCustomizationBehaviour));
                    // The Customization child holds four holders, one per slot. Each holder is
                    // named after its slot (Sight, Muzzle, Grip, Cage) and has its Slot field set
                    // to that slot.
                    Transform points = Create("Customization", weapon.transform).transform;
                    foreach (GadgetSlot slot in new[] { GadgetSlot.Sight, GadgetSlot.Muzzle, GadgetSlot.Grip, GadgetSlot.Cage })
                    {
                        Create(slot.ToString(), points, typeof(WeaponCustomizationHolderBehaviour)).GetComponent<WeaponCustomizationHolderBehaviour>().Slot = slot;
                    }
                    return weapon;
                });
            }
            foreach (string name in GadgetNames)
            {
                string gadgetName = name;
                // A gadget object carries both WeaponGadgetBehaviour and GatgetSettings; only the
                // first is checked when deciding whether to register.
                AddPrefab("Gadgets/" + name, typeof(WeaponGadgetBehaviour), () => new GameObject(gadgetName, typeof(WeaponGadgetBehaviour), typeof(GatgetSettings)));
            }
            foreach (string path in ItemPrefabs)
            {
                // Items pass no builder, so AddPrefab's default makes an object named after the
                // path's last part, carrying WeaponSettings.
                AddPrefab(path, typeof(WeaponSettings), null);
            }
        }

        /// <summary>
        /// Each path is a folder and a name. AddPrefab uses the text after the slash as the
        /// object's name, for example Armor/Vest gives Vest.
        /// </summary>
        private static readonly string[] ItemPrefabs =
        {
            "Item/Medkit", "Item/MedkitLarge", "Armor/Vest", "Armor/HeavyVest",
            "PersonalItems/Helmet", "PersonalItems/HelmetHeavy", "PersonalItems/Beret", "PersonalItems/Cap"
        };

        /// <summary>Registers the prefab at the path unless the one it gives has the component; null build: an object with the component.</summary>
        private static void AddPrefab(string path, Type component, Func<GameObject> build)
        {
            // Loads the model already at the path and checks it for the component; registration
            // happens only when the component is missing.
            if (Resources.Load<GameObject>(path).GetComponent(component) == null)
            {
                // The name is the text after the first slash, so PersonalItems/HelmetHeavy gives
                // HelmetHeavy. A path with no slash keeps its whole text, since IndexOf returns -1
                // and Substring(0) returns the full string.
                string name = path.Substring(path.IndexOf('/') + 1);
                // With no builder given, the fallback makes a new object with only the checked
                // component, named as above.
                Resources.RegisterPrefab(path, build ?? (() => new GameObject(name, component)));
            }
        }

        private static void BuildWeaponShop(Transform panel)
        {
            // Three behaviours share the panel object: the shop base, the scroll list and the
            // weapon shop. ScrollList then fills the list's fields.
            GameObject go = panel.gameObject;
            go.AddComponent<MainMenuUiShopBehaviour>();
            MainMenuUiWeaponShopScrollView list = go.AddComponent<MainMenuUiWeaponShopScrollView>();
            MainMenuUiWeaponShopBehaviour shop = go.AddComponent<MainMenuUiWeaponShopBehaviour>();

            // ScrollList returns the hidden row template, which gets a rank icon and rank text in
            // addition to the common row parts.
            MainMenuUiWeaponShopScrollItem row = ScrollList<MainMenuUiWeaponShopScrollItem>(list, panel);
            row.RankIcon = Create("Rank", row.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            row.RankText = Label("RankText", row.transform);

            // Found by name at the scene root, where BuildShop created it before calling this
            // builder.
            shop._customizationBackground = GameObject.Find("CustomizationBackground").GetComponent<MainMenuBackground>();
            shop._weaponNameText = Label("Name", panel);
            shop._weaponTypeText = Label("Type", panel);
            shop._weaponRatingText = Label("Rating", panel);
            shop._weaponCostText = Label("Cost", panel);
            shop._weaponCostUpText = Label("CostUp", panel);
            shop._weaponInformationText = Label("Information", panel);
            // The kill count label sits under a Kills group whose object is not stored anywhere.
            shop._weaponKIllsCount = Label("Count", Create("Kills", panel, typeof(RectTransform)).transform);
            shop._weaponTimeRoot = Create("Time", panel, typeof(RectTransform));
            shop._weaponTimeText = Label("Text", shop._weaponTimeRoot.transform);
            shop._weaponCountRoot = Create("Amount", panel, typeof(RectTransform));
            shop._weaponCountText = Label("Text", shop._weaponCountRoot.transform);
            // The required-level label is a child of this RectTransform, which is stored for the
            // whole group.
            shop._WeaponRequaredRectTransform = Create("RequiredLevel", panel, typeof(RectTransform)).GetComponent<RectTransform>();
            shop._weapomRequredLevelText = Label("Level", shop._WeaponRequaredRectTransform);
            // Four stat groups for the weapon shop, each with two bars and a value text; armor
            // resistance appears only here, not in customization.
            shop._weaponFirepoweSlider = NewSliderGroup("Firepower", panel);
            shop._weaponAccuracySlider = NewSliderGroup("Accuracy", panel);
            shop._weaponFireRateSlider = NewSliderGroup("FireRate", panel);
            shop._armorResistSlider = NewSliderGroup("ArmorResist", panel);
            shop._customizationButtons = new List<CustomizationButton>();
            // customize and customizeNames are read by the same index, so they must keep the same
            // length and order. Index 3, for example, makes CustomizeCamo, which calls
            // OnCallCustomizationWeaponByCamouflage. The tutorial later finds CustomizeSight by
            // this name.
            UnityEngine.Events.UnityAction[] customize =
            {
                shop.OnCallCustomizationWeaponByAim, shop.OnCallCustomizationWeaponByBarrel, shop.OnCallCustomizationWeaponByHolder,
                shop.OnCallCustomizationWeaponByCamouflage, shop.OnCallCustomizationWeaponByCage
            };
            string[] customizeNames = { "Sight", "Muzzle", "Grip", "Camo", "Cage" };
            for (int i = 0; i < customize.Length; i++)
            {
                // Each button object also carries a CustomizationButton, which goes into the
                // shop's list in the same order.
                Button button = Create("Customize" + customizeNames[i], panel, typeof(RectTransform), typeof(Image), typeof(Button), typeof(CustomizationButton)).GetComponent<Button>();
                button.onClick.AddListener(customize[i]);
                shop._customizationButtons.Add(button.GetComponent<CustomizationButton>());
            }
            Text label;
            // Buy and Equip have their text set here; the tutorial finds Buy by this object name.
            shop._buyButton = ButtonWithLabel("Buy", panel, shop.OnCallBuyWeapon, out label);
            label.text = "Buy";
            shop._equipButton = ButtonWithLabel("Equip", panel, shop.OnCallEquipItem, out label);
            label.text = "Equip";
            // View, Info and Chest keep whatever label text ButtonWithLabel gave them.
            shop._viewButton = ButtonWithLabel("View", panel, shop.OnCallWeaponView, out label);
            shop._questionButton = ButtonWithLabel("Info", panel, shop.OnCallWeaponInfo, out label);
            shop._chestButton = ButtonWithLabel("Chest", panel, shop.OnCallChestButton, out label);
            // ContinueRent and BuyMore both reuse OnCallBuyWeapon. BuyMore passes its label
            // straight into _weaponAdditionalBuyText through the out argument.
            shop._continueRentButton = ButtonWithLabel("ContinueRent", panel, shop.OnCallBuyWeapon, out label);
            shop._additionalBuy = ButtonWithLabel("BuyMore", panel, shop.OnCallBuyWeapon, out shop._weaponAdditionalBuyText);
            // The repair button sits in the group shown for an owned breakable weapon.
            shop.WeaponBreakableGroup = Create("Breakable", panel, typeof(RectTransform));
            // The repair button is a child of the breakable group, so it is shown only when that
            // group is; the field keeps its GameObject.
            shop.WeaponRepairButton = ButtonWithLabel("Repair", shop.WeaponBreakableGroup.transform, shop.OnWeaponRepairButtonClick, out label).gameObject;
            ButtonWithLabel("Back", panel, shop.ReturnBack, out label);
            // The information window is an empty child that starts hidden.
            shop._informationWindow = Create("InformationWindow", panel, typeof(RectTransform));
            shop._informationWindow.SetActive(false);

            // The rent form: one row per rent offer and one for buying for good.
            GameObject rentForm = Create("Rent", panel, typeof(RectTransform), typeof(WeaponRent));
            // Hidden right after Create, before its parts are filled; the rent component is read
            // back from the hidden object.
            rentForm.SetActive(false);
            WeaponRent rent = rentForm.GetComponent<WeaponRent>();
            rent._itemName = Label("Name", rentForm.transform);
            rent._itemType = Label("Type", rentForm.transform);
            rent._offerListContainer = Create("Offers", rentForm.transform, typeof(RectTransform)).transform;
            // The row template is the list's first child, which SetListElementCount counts as a row.
            WeaponRentElement offer = Create("Offer", rent._offerListContainer, typeof(RectTransform), typeof(Image), typeof(Button), typeof(WeaponRentElement)).GetComponent<WeaponRentElement>();
            // The row's own Image is its background; the discount line is a separate child object.
            offer._background = offer.GetComponent<Image>();
            offer._annotation = Label("Annotation", offer.transform);
            offer._price = Label("Price", offer.transform);
            offer._discountPrice = Label("DiscountPrice", offer.transform);
            offer._nameText = Label("Name", offer.transform);
            offer._discountRedLine = Create("DiscountLine", offer.transform, typeof(RectTransform));
            // Hidden so the template does not show as an offer on its own.
            offer.gameObject.SetActive(false);
            // Each offer row calls rent's OnBuy with that row's own WeaponRentElement.
            RowListen(offer.gameObject, rent, "OnBuy", offer);
            // The field keeps the template's GameObject; the rent's Close button follows.
            rent._listElementTemplate = offer.gameObject;
            ButtonWithLabel("Close", rentForm.transform, rent.OnClose, out label);
            // The shop reaches the rent form through this field.
            shop._weaponRentForm = rent;
        }

        private static void BuildCustomization(Transform panel)
        {
            // Same layout as the weapon shop: shop base, scroll list and customization behaviour
            // on the panel object.
            GameObject go = panel.gameObject;
            go.AddComponent<MainMenuUiShopBehaviour>();
            MainMenuUiWeaponCustomizationScrollView list = go.AddComponent<MainMenuUiWeaponCustomizationScrollView>();
            MainMenuUiWeaponCustomizationBehaviour customization = go.AddComponent<MainMenuUiWeaponCustomizationBehaviour>();
            // The row template returned by ScrollList needs no extra parts here, so the return
            // value is not kept.
            ScrollList<MainMenuUiWeaponCustomizationScrollViewItem>(list, panel);

            // Found by name, as in the weapon shop; BuildShop created it first.
            customization._customizationBackground = GameObject.Find("CustomizationBackground").GetComponent<MainMenuBackground>();
            customization._weaponNameText = Label("Name", panel);
            customization._weaponTypeText = Label("Type", panel);
            customization._weaponRatingText = Label("Rating", panel);
            customization._weaponCostText = Label("Cost", panel);
            customization._weaponInformationText = Label("Information", panel);
            customization._weaponFirepoweSlider = NewSliderGroup("Firepower", panel);
            customization._weaponAccuracySlider = NewSliderGroup("Accuracy", panel);
            customization._weaponFireRateSlider = NewSliderGroup("FireRate", panel);
            Text label;
            // Buy calls OnCallBuyGadget and gets its text here.
            customization._buyButton = ButtonWithLabel("Buy", panel, customization.OnCallBuyGadget, out label);
            label.text = "Buy";
            customization._equipButton = ButtonWithLabel("Equip", panel, customization.ReturnBack, out label);
            ButtonWithLabel("Info", panel, customization.OnCallWeaponInfo, out label);
            ButtonWithLabel("Back", panel, customization.ReturnBack, out label);
            // The information window starts hidden, as in the weapon shop.
            customization._informationWindow = Create("InformationWindow", panel, typeof(RectTransform));
            customization._informationWindow.SetActive(false);
        }

        private static void BuildInventory(Transform panel)
        {
            GameObject go = panel.gameObject;
            // The scroll list and inventory behaviour share the panel object.
            MainMenuUiInventoryScrollView kits = go.AddComponent<MainMenuUiInventoryScrollView>();
            MainMenuUiInventoryBehaviour inventory = go.AddComponent<MainMenuUiInventoryBehaviour>();
            MainMenuUiWeaponInventoryScrollItem kit = ScrollList<MainMenuUiWeaponInventoryScrollItem>(kits, panel);
            // Finds the Icon child that ScrollList created, so the kit's weapon image and the
            // row's icon are the same Image.
            kit._weaponImage = kit.transform.Find("Icon").GetComponent<Image>();
            // A blocked kit is bought through the shop behaviour on its own row.
            kit.gameObject.AddComponent<MainMenuUiShopBehaviour>();

            // Seven slots, each a direct child named after its role. The tutorial later finds the
            // Primary slot by this name.
            inventory.PrimarySlot = Slot("Primary", panel, WeaponSlot.Primary);
            inventory.SecondarySlot = Slot("Secondary", panel, WeaponSlot.Secondary);
            inventory.GrenadeSlot = Slot("Grenade", panel, WeaponSlot.Throwable);
            inventory.KnifeSlot = Slot("Knife", panel, WeaponSlot.Melee);
            inventory.MedkitSlot = Slot("Medkit", panel, WeaponSlot.Medkit);
            inventory.ArmorSlot = Slot("Armor", panel, WeaponSlot.Armor);
            inventory.HelmetSlot = Slot("Helmet", panel, WeaponSlot.Helmet);
            Text label;
            ButtonWithLabel("Shop", panel, inventory.OnCallWeaponShop, out label);
            ButtonWithLabel("Back", panel, inventory.ReturnBack, out label);
        }

        /// <summary>An inventory slot: its button opens the shop on its slot, "Add" buys more of what it holds.</summary>
        private static MainMenuUiInventorySlot Slot(string name, Transform panel, WeaponSlot slotType)
        {
            // The slot object carries its own Image, Button and shop behaviour, and a tap on it
            // calls the slot's OnClick.
            GameObject go = Create(name, panel, typeof(RectTransform), typeof(Image), typeof(Button), typeof(MainMenuUiShopBehaviour), typeof(MainMenuUiInventorySlot));
            MainMenuUiInventorySlot slot = go.GetComponent<MainMenuUiInventorySlot>();
            go.GetComponent<Button>().onClick.AddListener(slot.OnClick);
            slot._icon = go.GetComponent<Image>();
            slot._slotNameText = Label("Name", go.transform);
            Text label;
            // The add button's label reads "+"; the field keeps the button's GameObject.
            slot._addButton = ButtonWithLabel("Add", go.transform, slot.OnCallBuyAdditional, out label).gameObject;
            label.text = "+";
            // The slot type, time label, amount label and empty-slot name are non-public, so they
            // are set by name.
            SetField(slot, "_slot", slotType);
            SetField(slot, "_timeLeft", Label("TimeLeft", go.transform));
            SetField(slot, "_amountItems", Label("Amount", go.transform));
            // _emptySlotName gets the plain string EmptySlot.
            SetField(slot, "_emptySlotName", "EmptySlot");
            // The gadget slot list starts empty; no gadget slots are created here.
            slot._gadgetSlots = new List<MainMenuUiGadgetSlot>();
            return slot;
        }

        /// <summary>The soft-currency shop and the item packs, on the premium menu.</summary>
        private static void BuildPremiumShops(Transform panel)
        {
            // The soft shop is a child of the premium menu, separate from the premium offers built
            // in the shell.
            GameObject soft = Create("SoftShop", panel, typeof(RectTransform));
            SoftShopUI softShop = soft.AddComponent<SoftShopUI>();
            softShop._buttonsContainer = Create("Offers", soft.transform, typeof(RectTransform));
            // The template waits under an inactive holder: the code turns it on, and finds every InappElementUI.
            Transform templates = Create("Templates", soft.transform, typeof(RectTransform)).transform;
            // The holder is inactive, so the template inside it stays hidden even though the
            // template object itself is active.
            templates.gameObject.SetActive(false);
            GameObject element = Create("Offer", templates, typeof(RectTransform), typeof(Image), typeof(Button), typeof(Animator), typeof(InappElementUI));
            InappElementUI inapp = element.GetComponent<InappElementUI>();
            inapp._text = Label("Name", element.transform);
            inapp._softRoot = Create("Soft", element.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            inapp._softValue = Label("Value", inapp._softRoot);
            inapp._goldRoot = Create("Gold", element.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            inapp._goldValue = Label("Value", inapp._goldRoot);
            inapp._realPrice = Label("Price", element.transform);
            // The element's own Image is also its icon image.
            inapp._iconImage = element.GetComponent<Image>();
            // Clicks on each copy reach softShop's HandleElementClicked with that copy's own
            // InappElementUI.
            RowListen(element, softShop, "HandleElementClicked", inapp);
            softShop._templateOptionButton = element;

            GameObject packs = Create("ItemPacks", panel, typeof(RectTransform), typeof(MainMenuUiShopBehaviour));
            // The pack template is built before the packs behaviour exists, then hidden.
            GameObject pack = Create("Pack", packs.transform, typeof(RectTransform), typeof(Image), typeof(ItemPackElementUi));
            SetField(pack.GetComponent<ItemPackElementUi>(), "_titleText", Label("Title", pack.transform));
            SetField(pack.GetComponent<ItemPackElementUi>(), "_costText", Label("Cost", pack.transform));
            pack.SetActive(false);
            // Added after the template exists; its template and List container fields are then set
            // by name.
            MainMenuUiItemPacks itemPacks = packs.AddComponent<MainMenuUiItemPacks>();
            SetField(itemPacks, "_template", pack);
            SetField(itemPacks, "_container", Create("List", packs.transform, typeof(RectTransform)).transform);
        }

        /// <summary>
        /// The first-run tutorial of the menu and its steps' data, in the order MenuTutorial reads them:
        /// the inventory stage (open inventory, open the shop, choose and buy the UZI, open the
        /// customization, buy its CCO sight, back to the menu, inventory, menu), the battle stage (the
        /// game modes) and the chest stage (open the chests, open the basic chest, the premium shop, menu).
        /// </summary>
        private static void BuildMenuTutorial(Transform canvas)
        {
            // The prompt starts hidden. Its text field is set by name to a Text child.
            GameObject promptObject = Create("TutorialPrompt", canvas, typeof(RectTransform), typeof(Prompt));
            SetField(promptObject.GetComponent<Prompt>(), "_text", Label("Text", promptObject.transform));
            promptObject.SetActive(false);

            // Looks up a canvas child by id and returns its GameObject.
            Func<string, GameObject> panel = id => canvas.Find(id).gameObject;
            GameObject menu = panel("MainMenu"), inventory = panel("Inventory"), shop = panel("WeaponShop"),
                customization = panel("WeaponCustomization");
            // Buy and CustomizeSight are the names BuildWeaponShop gave the shop's buttons; Find
            // searches direct children only.
            Transform shopButton = shop.transform.Find("Buy"), sightButton = shop.transform.Find("CustomizeSight");
            // Fourteen steps, each with a prompt key, the panel it syncs to, the panel it enables,
            // the object it points at and where the prompt sits. For example, OpenShop syncs to
            // the inventory, enables the shop, points at the Primary slot, and places the prompt
            // on the Left.
            TutorialStepData[] steps =
            {
                Step("OpenInventory", menu, inventory, menu, PromptPosition.Center),
                Step("OpenShop", inventory, shop, inventory.transform.Find("Primary").gameObject, PromptPosition.Left),
                Step("ChooseWeapon", shop, shop, shop, PromptPosition.Left),
                Step("BuyWeapon", shop, shop, shopButton.gameObject, PromptPosition.Down),
                Step("OpenCustomization", shop, customization, sightButton.gameObject, PromptPosition.Right),
                Step("InstallGadget", customization, customization, customization, PromptPosition.Left),
                Step("BackToMenu", customization, menu, customization.transform.Find("Back").gameObject, PromptPosition.Top),
                Step("CheckInventory", menu, inventory, menu, PromptPosition.Center),
                Step("InventoryDone", inventory, menu, inventory.transform.Find("Back").gameObject, PromptPosition.Top),
                Step("GoToBattle", menu, panel("Multiplayer"), menu, PromptPosition.Center),
                Step("OpenChests", menu, panel("ChestBonus"), menu, PromptPosition.Center),
                Step("OpenBasicChest", panel("ChestBonus"), panel("ChestBonus"), panel("ChestBonus"), PromptPosition.Down),
                Step("OpenPremiumShop", menu, panel("PremiumMenu"), menu, PromptPosition.Center),
                Step("TutorialDone", panel("PremiumMenu"), menu, panel("PremiumMenu"), PromptPosition.Center)
            };
            // The tutorial sits on the canvas; its step array and prompt are non-public fields set
            // by name.
            GameObject tutorial = Create("MenuTutorial", canvas, typeof(RectTransform), typeof(MenuTutorial));
            // The array is handed over in the order written above.
            SetField(tutorial.GetComponent<MenuTutorial>(), "_tutorialStepData", steps);
            SetField(tutorial.GetComponent<MenuTutorial>(), "_prompt", promptObject.GetComponent<Prompt>());
        }

        private static TutorialStepData Step(string prompt, GameObject sync, GameObject enable, GameObject point, PromptPosition position)
        {
            // Each step copies its arguments into the data one for one.
            var data = new TutorialStepData();
            data.PromptText = prompt;
            data.UiSync = sync;
            data.UiToEnable = enable;
            data.UiToPoint = point;
            data.Position = position;
            // The disable lists are empty arrays, not null.
            data.DisableWindows = new GameObject[0];
            data.DisableButtons = new Button[0];
            return data;
        }

        /// <summary>
        /// A scroll list on the panel: "ScrollView/Content" holds the rows, copies of the hidden row
        /// template (an image button with icon, name and lock) that the list makes. A tap on a row's
        /// button calls the row's OnClick (the template's persistent call, which copies keep).
        /// </summary>
        private static T ScrollList<T>(MainMenuUiScrollViewBehaviour list, Transform panel) where T : MainMenuUiScrollViewItem
        {
            // The view and its Content are children of the panel; the rows will live under
            // Content.
            GameObject view = Create("ScrollView", panel, typeof(RectTransform), typeof(ScrollRect));
            GameObject content = Create("Content", view.transform, typeof(RectTransform));
            // Links the ScrollRect to Content, the parent of every row.
            view.GetComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
            // The template row is of type T, with an Image and a Button for the tap.
            GameObject row = Create("Item", content.transform, typeof(RectTransform), typeof(Image), typeof(Button), typeof(T));
            T item = row.GetComponent<T>();
            // With a null argument, RowCall calls OnClick with no arguments, because it passes
            // null as the argument list when the method takes none.
            RowListen(row, item, "OnClick", null);
            // The fields shared by all rows are set by name. The discount root is stored as a
            // Transform, and its text is a Text child under it.
            SetField(item, "_background", row.GetComponent<Image>());
            SetField(item, "_icon", Create("Icon", row.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            SetField(item, "_text", Label("Name", row.transform));
            SetField(item, "_lock", Create("Lock", row.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            GameObject discount = Create("Discount", row.transform, typeof(RectTransform));
            SetField(item, "_discountRoot", discount.transform);
            SetField(item, "_discountText", Label("Text", discount.transform));
            SetField(item, "_equipedMark", Create("Equipped", row.transform, typeof(RectTransform)));
            // Hidden after all its parts exist; the list keeps it as its row template.
            row.SetActive(false);
            // The list keeps the template, the Content object as _scrollView, and the ScrollRect.
            SetField(list, "_scrollViewItem", item);
            SetField(list, "_scrollView", content);
            SetField(list, "_scrollRect", view.GetComponent<ScrollRect>());
            return item;
        }

        /// <summary>Two bars (the value with and without the change) and the value's text.</summary>
        private static SliderGroup NewSliderGroup(string name, Transform parent)
        {
            // Exactly two sliders, Slider0 and Slider1, each with its own Fill image set as
            // fillRect. They go into _sliders in that order, followed by the value text.
            SliderGroup group = Create(name, parent, typeof(RectTransform), typeof(SliderGroup)).GetComponent<SliderGroup>();
            var sliders = new List<Slider>();
            for (int i = 0; i < 2; i++)
            {
                Slider slider = Create("Slider" + i, group.transform, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
                slider.fillRect = Create("Fill", slider.transform, typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>();
                sliders.Add(slider);
            }
            SetField(group, "_sliders", sliders);
            SetField(group, "_valueText", Label("Value", group.transform));
            return group;
        }
    }
}
