using System;
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Lepton;
using CaltaTix.Legion.UI;
using UnityEngine;
using UnityEngine.UI;

namespace LegionPlayer
{
    /// <summary>
    /// One short builder per scene the code loads: each creates the scene's root objects with the
    /// project's components that the code looks up, as the scene asset would. References a scene
    /// would set and nothing sets here are filled by the engine stand-in (the scene's one object of
    /// that type, else a blank placeholder).
    /// </summary>
    public static partial class Scenes
    {
        /// <summary>The proxy address the Model is created with (the servers' stand-in).</summary>
        public static string ProxyAddress;

        public const string ApiVersion = "1.0";

        /// <summary>The panels MainMenuUiBehaviour switches between, by the ids it opens.</summary>
        public static readonly string[] MainMenuPanels =
        {
            "LoadingMain", "MainMenu", "LoadingLevel", "Multiplayer", "WeaponCustomization", "WeaponShop",
            "WeaponPreview", "Inventory", "Settings", "ProfileMenu", "CustomGames", "PremiumMenu",
            "DailyBonus", "ChestBonus", "Authorization", "LinkAccount", "CustomizationUI", "Clans"
        };

        public static void RegisterAll()
        {
            EngineLoop.RegisterScene("Preloader", BuildPreloader);
            EngineLoop.RegisterScene("MainMenu", BuildMainMenu);
            RegisterBattleScenes();
            RegisterToolScenes();
        }

        public static GameObject Create(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go;
        }

        public static Button ButtonWithLabel(string name, Transform parent, UnityEngine.Events.UnityAction onClick, out Text label)
        {
            Button button = Create(name, parent, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
            button.onClick.AddListener(onClick);
            label = Label("Text", button.transform);
            return button;
        }

        public static Text Label(string name, Transform parent)
        {
            return Create(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        }

        /// <summary>An input field with its text label.</summary>
        public static InputField InputWithLabel(string name, Transform parent)
        {
            InputField field = Create(name, parent, typeof(RectTransform), typeof(Image), typeof(InputField)).GetComponent<InputField>();
            field.textComponent = Label("Text", field.transform);
            return field;
        }

        /// <summary>Sets a serialized field (private or inherited ones too), as the scene file would.</summary>
        private static void SetField(this object target, string name, object value)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                System.Reflection.FieldInfo field = type.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(target, value);
                    return;
                }
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// The preloader with its logo, whose ten taps keep the development console (the console
        /// plug-in's object, which keeps itself across scenes) once the preloader goes.
        /// </summary>
        private static void BuildPreloader()
        {
            LegionPreloader preloader = Create("Preloader", null, typeof(RectTransform), typeof(Canvas), typeof(LegionPreloader)).GetComponent<LegionPreloader>();
            Text label;
            ButtonWithLabel("Logo", preloader.transform, preloader.DevelopmentClick, out label);
            GameObject console = Create("LunarConsole", null, typeof(RectTransform), typeof(Canvas));
            Label("Text", console.transform).text = "Console";
            UnityEngine.Object.DontDestroyOnLoad(console);
            SetField(preloader, "_consoleObject", console);
        }

        private static void BuildMainMenu()
        {
            // The core object: the Model's holder with its Lepton connector and view data beside it.
            GameObject core = Create("LegionCore", null, typeof(LeptonAccess));
            LegionCoreHolder holder = core.AddComponent<LegionCoreHolder>();
            holder.ProxyAddress = ProxyAddress;
            holder.ApiVersion = ApiVersion;
            AddViewData(core.AddComponent<ViewDataHolder>());
            // Counts the achievements of the menu and the battles alike, so it lives across scenes with the Model.
            core.AddComponent<AchievementsBehaviour>();
            Create("LegionStateMachine", null, typeof(LegionStateMachine));
            Create("AudioSystem", null, typeof(PW_AudioSys));
            Create("Main Camera", null, typeof(Camera), typeof(AudioListener)).tag = "MainCamera";
            // Sends a player who has not done the tutorial there.
            Create("TutorialLoader", null, typeof(CaltaTix.Legion.Tutorial.TutorialLoader));

            Transform canvas = Create("Canvas", null, typeof(RectTransform), typeof(Canvas),
                typeof(MainMenuUiState), typeof(MainMenuUiBehaviour), typeof(ErrorHandler), typeof(SystemUi)).transform;
            var panels = new List<MainMenuUiPanel>();
            foreach (string id in MainMenuPanels)
            {
                var panel = new MainMenuUiPanel();
                panel.Panel = Create(id, canvas, typeof(RectTransform));
                panel.Panel.SetActive(false);
                panel.AdditionPanels = new List<GameObject>();
                panels.Add(panel);
            }
            canvas.GetComponent<MainMenuUiBehaviour>().PanelsList = panels;

            Transform loading = canvas.Find("LoadingMain");
            MainMenuUiMainLoadingBehaviour loadingBehaviour = loading.gameObject.AddComponent<MainMenuUiMainLoadingBehaviour>();
            loadingBehaviour._versionText = Label("Version", loading);
            loadingBehaviour._serverText = Label("Server", loading);
            loadingBehaviour._statusMessageText = Label("Status", loading);

            canvas.gameObject.AddComponent<Authorization>();

            GameObject box = Create("LoadingBox", canvas, typeof(RectTransform), typeof(MainMenuUiLoadingBoxBehaviour));
            MainMenuUiLoadingBoxBehaviour loadingBox = box.GetComponent<MainMenuUiLoadingBoxBehaviour>();
            loadingBox._loadingPanelRoot = Create("Root", box.transform, typeof(RectTransform));
            loadingBox._loadingPanelRoot.SetActive(false);
            loadingBox._loadingHeaderText = Label("Header", loadingBox._loadingPanelRoot.transform);

            BuildMessageBox(canvas);
            Create("Photon", null, typeof(Photon_MainMenu));

            // Each area of the menu places its own objects (Player/MainMenu/*.cs).
            BuildMenuShell(canvas);
            BuildShop(canvas);
            BuildChests(canvas);
            BuildSocial(canvas);
            BuildMatchmaking(canvas);
            BuildHudCustomization(canvas);
        }

        /// <summary>The message box: its root (with the background animator) and one window of each type.</summary>
        private static void BuildMessageBox(Transform canvas)
        {
            MainMenuUiMessageBox messageBox = Create("MessageBox", canvas, typeof(RectTransform), typeof(MainMenuUiMessageBox)).GetComponent<MainMenuUiMessageBox>();
            messageBox.MessageBoxRoot = Create("Root", messageBox.transform, typeof(RectTransform), typeof(Animator));
            messageBox.MessageBoxesList = new List<MainMenuUiMessageBoxWindow>();
            foreach (MainMenuUiMessageBoxType type in Enum.GetValues(typeof(MainMenuUiMessageBoxType)))
            {
                MainMenuUiMessageBoxWindow window = Create(type.ToString(), messageBox.MessageBoxRoot.transform,
                    typeof(RectTransform), typeof(MainMenuUiMessageBoxWindow)).GetComponent<MainMenuUiMessageBoxWindow>();
                window.MessageWindowType = type;
                window.HeaderText = Label("Header", window.transform);
                window.MessageText = Label("Message", window.transform);
                ButtonWithLabel("Ok", window.transform, window.OnCallOkay, out window.OkButtonText);
                Text closeLabel;
                window._exitButton = ButtonWithLabel("Close", window.transform, window.OnCallClose, out closeLabel);
                closeLabel.text = "X";
                if (type == MainMenuUiMessageBoxType.MessageChests)
                    ChestView(window.gameObject);
                messageBox.MessageBoxesList.Add(window);
            }
        }

        /// <summary>The chest message's view: the chest, its price and what it may drop (rows cloned from a hidden template).</summary>
        private static void ChestView(GameObject window)
        {
            MainMenuUiMessageBoxWindowChestView view = window.AddComponent<MainMenuUiMessageBoxWindowChestView>();
            view._headerText = Label("Chest", window.transform);
            view._headerCountText = Label("Count", window.transform);
            view._chestIcon = Create("Icon", window.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            view._messageChangeDropTypeText = Label("DropChance", window.transform);
            view._messageItemTypesText = Label("ItemTypes", window.transform);
            view._priceText = Label("Price", window.transform);
            view._currencyImage = Create("Currency", window.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            view._chestScroll = Create("Drops", window.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            GameObject drop = Create("Drop", window.transform, typeof(RectTransform), typeof(Image), typeof(MainMenuUIChestDropItem));
            view._chestItemTemplate = drop.GetComponent<MainMenuUIChestDropItem>();
            view._chestItemTemplate.SetField("_name", Label("Name", drop.transform));
            view._chestItemTemplate.SetField("_icon", Create("Icon", drop.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            view._chestItemTemplate.SetField("_background", drop.GetComponent<Image>());
            drop.SetActive(false);
        }
    }
}
