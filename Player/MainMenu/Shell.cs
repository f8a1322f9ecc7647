/*
 * Builds the main menu's shell around the canvas: three scenery roots behind the menu, the
 * camera's components, the main, profile and premium panels, a player panel with a back button,
 * popup notices, two timer objects and the level-up window. BuildMenuShell reads the canvas's
 * MainMenuUiState first and passes it to the main and profile builders, whose buttons switch
 * states through it. The Main Camera and the canvas children MainMenu, ProfileMenu and PremiumMenu
 * are looked up by name, so they must exist beforehand. Non-public fields are filled through
 * SetField by field name, public ones directly.
 */
using System;
using System.Reflection;
using CaltaTix.Legion.UI;
using CaltaTix.Legion.UI.Statistics;
using UnityEngine;
using UnityEngine.UI;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>The main menu shell: panels, profile labels, notifications, rewards, level up.</summary>
        static partial void BuildMenuShell(Transform canvas);

        static partial void BuildMenuShell(Transform canvas)
        {
            // The state is taken from the canvas, not created here. The Shop, Profile, Premium and
            // Close lambdas below all capture this one instance, so every state change they make
            // goes through it.
            MainMenuUiState uiState = canvas.GetComponent<MainMenuUiState>();

            // The scenery behind the menu: one root per side, switched by the menu state; the camera with its flare batch.
            MainMenuSceneSideBehaviour sides = Create("SceneSides", null, typeof(MainMenuSceneSideBehaviour)).GetComponent<MainMenuSceneSideBehaviour>();
            // The list is filled before MainMenuSceneSideStateBehaviour is added below.
            // AddComponent on an active object runs Awake at once, so the list is already complete
            // when that component wakes.
            sides.SceneList = new System.Collections.Generic.List<MainMenuSceneSide>();
            // Three sides in a fixed order, each a child root of SceneSides that starts inactive.
            // A side's index in SceneList is its position here, so WeaponCustomization is index 2.
            foreach (string side in new[] { "MainScene", "MultiplayerGameChooseScene", "WeaponCustomization" })
            {
                var sceneSide = new MainMenuSceneSide();
                sceneSide.SceneRoot = Create(side, sides.transform);
                sceneSide.SceneRoot.SetActive(false);
                sides.SceneList.Add(sceneSide);
            }
            sides.gameObject.AddComponent<MainMenuSceneSideStateBehaviour>();
            // The flare batch is created at the scene root, with no parent.
            Create("ProFlareBatch", null, typeof(ProFlareBatch));
            // GameObject.Find looks up an active object by its exact name and returns null when
            // there is none. The camera gets its Animator before MainMenuCamera is added.
            GameObject camera = GameObject.Find("Main Camera");
            camera.AddComponent<Animator>();
            camera.AddComponent<MainMenuCamera>();

            // Each panel is a canvas child looked up by name. The main and profile panels also
            // receive uiState for their state-switching buttons; the premium panel does not.
            BuildShellMainPanel(canvas.Find("MainMenu"), uiState);
            BuildShellStatistics(canvas.Find("ProfileMenu"), uiState);
            BuildShellPremium(canvas.Find("PremiumMenu"));

            // The player panel over every screen: its back button asks the open panel to return.
            MainMenuUiPlayerPanelBehaviour playerPanel = Create("PlayerPanel", canvas, typeof(RectTransform), typeof(MainMenuUiPlayerPanelBehaviour)).GetComponent<MainMenuUiPlayerPanelBehaviour>();
            Text backLabel;
            // The Back button's click goes to the player panel's own Back method.
            ButtonWithLabel("Back", playerPanel.transform, playerPanel.Back, out backLabel);

            // Popup notices: a hidden template row cloned under the root for each notice.
            MainMenuUiNotify notify = Create("Notify", canvas, typeof(RectTransform), typeof(MainMenuUiNotify)).GetComponent<MainMenuUiNotify>();
            // The message template is created under Root and carries a LayoutElement, so it takes
            // part in the sizing of any layout group on its parent.
            notify.MessageBoxRoot = Create("Root", notify.transform, typeof(RectTransform));
            notify.TemplateMessage = Create("Message", notify.MessageBoxRoot.transform, typeof(RectTransform), typeof(CanvasRenderer),
                typeof(LayoutElement), typeof(MainMenuUiNotifyWindow)).GetComponent<MainMenuUiNotifyWindow>();
            // The template's text and icon are its own children, so each clone of the template
            // carries its own pair.
            notify.TemplateMessage.MessageText = Label("Text", notify.TemplateMessage.transform);
            notify.TemplateMessage.IconImage = Create("Icon", notify.TemplateMessage.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();

            // Both are bare objects under the canvas with one behaviour each; no RectTransform is
            // requested for them.
            Create("DayTimer", canvas, typeof(MainMenuUiDayTimer));
            Create("TransferManager", canvas, typeof(MainMenuUiTransferManager));

            // The level-up window of the system canvas (SystemUi gets it as the scene's one LevelUpWindow).
            LevelUpWindow levelUp = Create("LevelUp", canvas, typeof(RectTransform), typeof(LevelUpWindow)).GetComponent<LevelUpWindow>();
            // The level label and rank icon are direct children of the window; the rewards
            // container holds the reward elements.
            levelUp._level = Label("Level", levelUp.transform);
            levelUp._rankIcon = Create("Rank", levelUp.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            levelUp._rewardsContainer = Create("Rewards", levelUp.transform, typeof(RectTransform)).transform;
            // One reward element is built inside the rewards container and kept as the default
            // element, so it stays a child of that container.
            LevelUpRewardElement reward = Create("Reward", levelUp._rewardsContainer, typeof(RectTransform), typeof(LevelUpRewardElement)).GetComponent<LevelUpRewardElement>();
            reward._image = Create("Icon", reward.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            reward._topTextField = Label("Title", reward.transform);
            reward._textField = Label("Text", reward.transform);
            // The field stores the element's GameObject rather than the LevelUpRewardElement
            // component.
            levelUp._defaultRewardElement = reward.gameObject;
            Text closeLabel;
            // Close calls the window's OnClose; its label is not given any text here.
            ButtonWithLabel("Close", levelUp.transform, levelUp.OnClose, out closeLabel);
            // The window is hidden only after every field and the Close button are set, so it
            // starts closed.
            levelUp.gameObject.SetActive(false);
        }

        /// <summary>The main panel: play, inventory and shop buttons, the screens it opens, the gold and energy labels, the booster.</summary>
        private static void BuildShellMainPanel(Transform panel, MainMenuUiState uiState)
        {
            // The main panel behaviour goes on the MainMenu object itself; every button and label
            // below is its child.
            MainMenuUiMainPanelBehaviour main = panel.gameObject.AddComponent<MainMenuUiMainPanelBehaviour>();
            Text label;
            // The Play, Inventory and Shop buttons are kept in the panel's fields; Multiplayer,
            // Profile and Premium are wired but not stored.
            main.PlayButton = ButtonWithLabel("Play", panel, main.PlayGame, out label);
            ButtonWithLabel("Multiplayer", panel, main.OnCallMultiplayerChoose, out label);
            main.InventoryButton = ButtonWithLabel("Inventory", panel, main.OnCallInventoryShop, out label);
            // Shop, Profile and Premium switch uiState directly, to WeaponShop, Statistics and
            // PremiumMenu respectively, instead of calling a panel method.
            main.ShopButton = ButtonWithLabel("Shop", panel, () => uiState.ChangeState(MainMenuUiState.UserInterfaceState.WeaponShop), out label);
            ButtonWithLabel("Profile", panel, () => uiState.ChangeState(MainMenuUiState.UserInterfaceState.Statistics), out label);
            ButtonWithLabel("Premium", panel, () => uiState.ChangeState(MainMenuUiState.UserInterfaceState.PremiumMenu), out label);
            // The clans object is a non-public field, so it is set by name and given a new empty
            // child named Clans.
            SetField(main, "_clansObject", Create("Clans", panel, typeof(RectTransform)));

            // The gold label's behaviour is on its own object, with the bonus text as a child.
            MainMenuUiGoldLabel gold = Create("Gold", panel, typeof(RectTransform), typeof(MainMenuUiGoldLabel)).GetComponent<MainMenuUiGoldLabel>();
            gold._bonusText = Label("Bonus", gold.transform);

            // The energy bar's Animator is requested in Create, then read back and stored as
            // AnimationController.
            MainMenuUiEnergyBar energy = Create("Energy", panel, typeof(RectTransform), typeof(Animator), typeof(MainMenuUiEnergyBar)).GetComponent<MainMenuUiEnergyBar>();
            energy.AnimationController = energy.GetComponent<Animator>();
            energy.PlayerEnergyText = Label("Energy", energy.transform);
            energy.PlayerRateText = Label("Rate", energy.transform);
            energy.PlayerEnergySlider = Create("Slider", energy.transform, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
            // The fill image is a child of the slider object and is stored only in the bar's
            // field.
            energy.PlayerFillRectImage = Create("Fill", energy.PlayerEnergySlider.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();

            // The booster: its bonuses, and its time left (active) or till it is restored (spent), with the reset offer.
            MainMenuUiBonusPanel bonus = Create("Bonus", panel, typeof(RectTransform), typeof(MainMenuUiShopBehaviour), typeof(MainMenuUiBonusPanel)).GetComponent<MainMenuUiBonusPanel>();
            // Active and Inactive are sibling roots under the bonus object. The active timer text
            // is found through the Timer child created just before it, so that Create must run
            // first.
            GameObject active = Create("Active", bonus.transform, typeof(RectTransform));
            SetField(bonus, "_activeBonusObject", active);
            SetField(bonus, "_activeTimerGroup", Create("Timer", active.transform, typeof(RectTransform)));
            // Find looks only at Active's direct children, where Timer has just been created.
            SetField(bonus, "_activeTimerText", Label("Text", active.transform.Find("Timer")));
            GameObject inactive = Create("Inactive", bonus.transform, typeof(RectTransform));
            SetField(bonus, "_inactiveBonusObject", inactive);
            SetField(bonus, "_inactiveTimerText", Label("Timer", inactive.transform));
            // Exp and Credits each get a CanvasGroup, kept as the group field, and a Text child
            // that the next line finds by name under that group.
            SetField(bonus, "_expBonusGroup", Create("Exp", bonus.transform, typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>());
            SetField(bonus, "_expBonusText", Label("Text", bonus.transform.Find("Exp")));
            SetField(bonus, "_creditsBonusGroup", Create("Credits", bonus.transform, typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>());
            SetField(bonus, "_creditsBonusText", Label("Text", bonus.transform.Find("Credits")));
            // Reset calls the bonus panel's OnResetButton. The panel's object also carries a
            // MainMenuUiShopBehaviour, added in its Create.
            ButtonWithLabel("Reset", bonus.transform, bonus.OnResetButton, out label);

            // An item for hard currency that the player has not got (the next every few seconds, none while a special offer
            // stands); a tap shows it in the shop.
            MainMenuUiWeaponOffer offer = Create("WeaponOffer", panel, typeof(RectTransform), typeof(Image), typeof(Button), typeof(Animator), typeof(MainMenuUiWeaponOffer)).GetComponent<MainMenuUiWeaponOffer>();
            // A tap calls the offer's OnClick. The Animator requested in Create is stored next,
            // then the icon and name children are made.
            offer.GetComponent<Button>().onClick.AddListener(offer.OnClick);
            offer._animator = offer.GetComponent<Animator>();
            offer._itemIcon = Create("Icon", offer.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            offer._itemNameText = Label("Name", offer.transform);
        }

        /// <summary>The profile screen: the player's statistics, the nickname field and its close button (it has no ReturnBack).</summary>
        private static void BuildShellStatistics(Transform panel, MainMenuUiState uiState)
        {
            // Close sets the MainMenu state directly through uiState.
            Text label;
            ButtonWithLabel("Close", panel, () => uiState.ChangeState(MainMenuUiState.UserInterfaceState.MainMenu), out label);
            StatisticsPanel statistics = panel.gameObject.AddComponent<StatisticsPanel>();
            // Walks only the public instance fields that StatisticsPanel declares itself, since
            // DeclaredOnly drops inherited ones. Each Text field gets a label and each Image field
            // an Image child, named after the field (a field named Kills would get a child named
            // Kills). Fields of other types are left alone.
            foreach (FieldInfo field in typeof(StatisticsPanel).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (field.FieldType == typeof(Text))
                    field.SetValue(statistics, Label(field.Name, panel));
                else if (field.FieldType == typeof(Image))
                    field.SetValue(statistics, Create(field.Name, panel, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            }
            // NameField is set after the loop, so its input is created even though the loop skips
            // non-Text, non-Image fields.
            statistics.NameField = InputWithLabel("NameField", panel);
            // The edited string is dropped: whenever editing ends, the listener calls OnChangeName
            // with no argument.
            statistics.NameField.onEndEdit.AddListener(name => statistics.OnChangeName());
        }

        /// <summary>The premium screen: one button per premium offer (cloned from a hidden template) and the premium status.</summary>
        private static void BuildShellPremium(Transform panel)
        {
            // The premium menu behaviour goes on the panel, and a shop behaviour goes on the
            // Premium child that holds the offers.
            panel.gameObject.AddComponent<MainMenuUiPremiumMenuBehaviour>();
            GameObject root = Create("Premium", panel, typeof(RectTransform), typeof(MainMenuUiShopBehaviour));
            MainMenuUIPremium premium = root.AddComponent<MainMenuUIPremium>();
            Transform offers = Create("Offers", root.transform, typeof(RectTransform)).transform;
            // The offer template is a Button with an Icon, a days label and two price labels, all
            // created under the template itself.
            premium.TemplatePremium = Create("Offer", offers, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            Create("Icon", premium.TemplatePremium.transform, typeof(RectTransform), typeof(Image));
            premium.Days = Label("Days", premium.TemplatePremium.transform);
            premium.GoldPrice = Label("GoldPrice", premium.TemplatePremium.transform);
            premium.MoneyPrice = Label("MoneyPrice", premium.TemplatePremium.transform);
            // Hidden after its children exist; the template stays under Offers beside any clones.
            premium.TemplatePremium.gameObject.SetActive(false);
            premium.DescriptionText = Label("Description", root.transform);
            premium.DescriptionText2 = Label("Description2", root.transform);
            // Activated holds the expiry time label. NotActivated is an empty sibling, the other
            // of the two status roots.
            premium.ActivatedPanel = Create("Activated", root.transform, typeof(RectTransform));
            premium.ExpiryTime = Label("ExpiryTime", premium.ActivatedPanel.transform);
            premium.NoActivatedPanel = Create("NotActivated", root.transform, typeof(RectTransform));
        }
    }
}
