/*
 * Registers the battle maps and the prefabs a battle needs, and builds each map's scene objects on
 * demand. RegisterBattleScenes binds every name in BattleMaps to the one builder, BuildBattle, and
 * registers builder callbacks for the networked player, the dropped weapon, the gadgets, the
 * impact effect and the six weapons; then it registers the tutorial scene. BuildBattle lays down
 * ground and spawn points, then the audio, advice, customization and observer objects, fills in
 * the weapon views, adds input, matchmaking and the HUD, and finally the mode, score and observer
 * parts. BuildAdvice, CompleteWeaponViews, BuildBattleCanvas and FirstPersonController are also
 * called by the tutorial's builders, so a change to them affects both kinds of scene.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Control;
using CaltaTix.Legion.Gatgets;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;
using CaltaTix.Legion.UI.Settings;
using Legion.CustomizationUI;
using UnityEngine;
using UnityEngine.UI;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>The battle scenes (one builder for the maps' scene names) and the Tutorial scene.</summary>
        static partial void RegisterBattleScenes();

        /// <summary>The maps' scene names (project.json maps: resource_name).</summary>
        public static readonly string[] BattleMaps = { "Map_Dust", "Map_Factory", "Map_Harbor" };

        /// <summary>The ids of the battle HUD's panels, as UIBattleInterface opens them.</summary>
        public static readonly string[] BattlePanels =
        {
            "PlayerPanel", "DeathPanel", "SniperScope", "ObservePanel", "SettingsPanel", "PauseMenu",
            "LoadingPanel", "KIllReward", "LevelReward", "ScorePanel", "RoundStatus"
        };

        /// <summary>
        /// Every map name gets the same builder, so all entries in BattleMaps produce an identical
        /// scene; a new map only needs its name added to the array.
        /// </summary>
        static partial void RegisterBattleScenes()
        {
            foreach (string map in BattleMaps)
                EngineLoop.RegisterScene(map, BuildBattle);
            // Each registered name matches the root object name its builder gives, for example
            // "NetworkFPSPlayer" for BuildPlayerPrefab.
            Resources.RegisterPrefab("NetworkFPSPlayer", BuildPlayerPrefab);
            Resources.RegisterPrefab("DroppedWeaponContainer", BuildDroppedWeaponPrefab);
            // The gadgets with their view settings; the sight zooms, the silencer changes the muzzle.
            Resources.RegisterPrefab("Gadgets/CCO", () => Create("CCO", null, typeof(WeaponGadgetAimSight), typeof(GatgetSettings)));
            // The Silencer's WeaponGadgetSilencer pairs with the Silenced muzzle effect that
            // BuildWeaponPrefab gives each gun next to the plain Fire one.
            Resources.RegisterPrefab("Gadgets/Silencer", () => Create("Silencer", null, typeof(WeaponGadgetSilencer), typeof(GatgetSettings)));
            // Grip and ExtendedMag get only the base WeaponGadgetBehaviour alongside their
            // settings.
            Resources.RegisterPrefab("Gadgets/Grip", () => Create("Grip", null, typeof(WeaponGadgetBehaviour), typeof(GatgetSettings)));
            Resources.RegisterPrefab("Gadgets/ExtendedMag", () => Create("ExtendedMag", null, typeof(WeaponGadgetBehaviour), typeof(GatgetSettings)));
            // BuildWeaponPrefab loads this single prefab for all five of a weapon's impact
            // effects.
            Resources.RegisterPrefab("Sfx/Impact", () => Create("Impact", null, typeof(SfxPool)));
            // Each lambda captures the loop variable; since C# 5, foreach gives each iteration its
            // own variable, so each of the five builders keeps its own weapon name.
            foreach (string weapon in new[] { "Glock", "AK12", "UZI", "SVD", "M870" })
                Resources.RegisterPrefab("Weapon/" + weapon, () => BuildWeaponPrefab(weapon, typeof(WeaponShooterBehaviour)));
            // The knife gets WeaponMeleeBehaviour in place of the shooter, so BuildWeaponPrefab
            // skips the muzzle and eject setup for it and fills in its swing animations instead.
            Resources.RegisterPrefab("Weapon/Knife", () => BuildWeaponPrefab("Knife", typeof(WeaponMeleeBehaviour)));
            // The kill reward's icons (Resources/RewardIco/Reward<type>): a blank sprite for each reward type, which LoadAll then lists.
            foreach (RewardType reward in Enum.GetValues(typeof(RewardType)))
                Resources.Load<Sprite>("RewardIco/Reward" + reward);
            // Called last. The tutorial's builders reuse BuildAdvice, CompleteWeaponViews,
            // BuildBattleCanvas and FirstPersonController from this class.
            RegisterTutorialScene();
        }

        /// <summary>A battle map: ground, spawn points, matchmaking, input, HUD, observer cameras.</summary>
        private static void BuildBattle()
        {
            // A box 200 x 1 x 200 centred 0.5 m below the origin, so its top face is at y = 0 and
            // spans -100 to 100 on x and z.
            GameObject ground = Create("Ground", null, typeof(BoxCollider));
            ground.transform.position = new Vector3(0f, -0.5f, 0f);
            ground.GetComponent<BoxCollider>().size = new Vector3(200f, 1f, 200f);

            // Two points per team under the spawn system. Team one is at x = -20 and team two at x
            // = 20, 40 m apart; each pair is 5 m apart along z.
            PW_SpawnSystem spawn = Create("SpawnSystem", null, typeof(PW_SpawnSystem)).GetComponent<PW_SpawnSystem>();
            spawn.FirstTeamSpawnPoints = new[] { SpawnPoint("A1", spawn.transform, -20f, 0f), SpawnPoint("A2", spawn.transform, -20f, 5f) };
            spawn.SecondTeamSpawnPoints = new[] { SpawnPoint("B1", spawn.transform, 20f, 0f), SpawnPoint("B2", spawn.transform, 20f, 5f) };

            Create("AudioSystem", null, typeof(PW_AudioSys));
            BuildAdvice();
            Create("WeaponCustomizationController", null, typeof(WeaponCustomizationController));
            // One observer camera per listed type, each named after its type, for example
            // "ObserverCamera_KILLCAMERA".
            foreach (ObserverCameraType type in new[] { ObserverCameraType.STANDART, ObserverCameraType.ANIMATION, ObserverCameraType.KILLCAMERA })
            {
                GameObject cam = Create("ObserverCamera_" + type, null, typeof(Camera), typeof(AudioListener), typeof(Animator), typeof(ObserverCamera));
                cam.GetComponent<ObserverCamera>().ObserverType = type;
                // Only the kill camera also gets ObserverKillCameraBehaviour.
                if (type == ObserverCameraType.KILLCAMERA)
                    cam.AddComponent<ObserverKillCameraBehaviour>();
            }
            Create("Observer", null, typeof(ObserverBehaviour));

            // This runs after the customization controller exists and before input and the HUD are
            // created, the same order BuildTutorial keeps.
            CompleteWeaponViews();
            Create("InputHandler", null, typeof(InputHandler));
            Create("Matchmaking", null, typeof(PW_Matchmaking));
            BuildBattleCanvas();

            // The other battle areas place their own objects (Player/Battle/*.cs).
            BuildBattleModes();
            // This comes after BuildBattleCanvas, so the canvas and its panels already exist when
            // these parts are placed.
            BuildBattleScoreAndObserver();
        }

        /// <summary>The tips (localization terms) that the pause menu picks from.</summary>
        private static readonly string[] AdviceTerms = { "Advice1", "Advice2", "Advice3", "Advice4", "Advice5" };

        /// <summary>The scene's advice controller with its tips, as PauseMenu finds it.</summary>
        private static void BuildAdvice()
        {
            // Every battle scene and the tutorial get the same five terms.
            SetField(Create("Advice", null, typeof(AdviceBehaviour)).GetComponent<AdviceBehaviour>(), "_adviceTerms", AdviceTerms);
        }

        /// <summary>
        /// The weapons' view settings that the menu's ViewDataHolder lists get the animation sets the
        /// battle plays (Idle, Shoot, Reload, Wield, Unwield clips) and the icon that the kill log,
        /// the death screen and the kit rows show (blank art), where none is set.
        /// </summary>
        private static void CompleteWeaponViews()
        {
            // Looks for a ViewDataHolder already loaded. If there is none, or it has no view list,
            // nothing is changed and the views keep whatever they had.
            ViewDataHolder holder = UnityEngine.Object.FindObjectOfType<ViewDataHolder>();
            if (holder == null || holder._weaponViews == null)
                return;
            // Only empty entries are filled. A view that already has a set or a sprite keeps it,
            // so running this again on a later scene build adds nothing.
            foreach (WeaponViewSettings view in holder._weaponViews)
            {
                // The weapon set and the camera set each get their own BlankAnimSet call, so the
                // two never share clip objects.
                if (view.WeaponSet == null)
                    view.WeaponSet = BlankAnimSet();
                if (view.CameraAnimSet == null)
                    view.CameraAnimSet = BlankAnimSet();
                if (view.WeaponShopSprite == null)
                {
                    view.WeaponShopSprite = Sprite.Create(null, new Rect(), Vector2.zero);
                    // The blank icon takes the view's PrefabName, so each weapon's placeholder
                    // sprite can be told apart by name.
                    view.WeaponShopSprite.name = view.PrefabName;
                }
            }
        }

        /// <summary>
        /// Builds a new set on every call: five empty clips, each named after its role, for example
        /// "Reload" for the reload clip.
        /// </summary>
        private static WeaponAnimSet BlankAnimSet()
        {
            var set = new WeaponAnimSet();
            set.IdleAnimation = new AnimationClip { name = "Idle" };
            set.ShootAnimation = new AnimationClip { name = "Shoot" };
            set.ReloadAnimation = new AnimationClip { name = "Reload" };
            set.WieldAnimation = new AnimationClip { name = "Wield" };
            set.UnwieldAnimation = new AnimationClip { name = "Unwield" };
            return set;
        }

        /// <summary>
        /// Sets world position, not local, so each point stands at y = 1 (1 m above the ground's
        /// top) wherever its parent is.
        /// </summary>
        private static Transform SpawnPoint(string name, Transform parent, float x, float z)
        {
            Transform point = Create(name, parent).transform;
            point.position = new Vector3(x, 1f, z);
            return point;
        }

        /// <summary>The HUD: UIBattleInterface and its panels, each a child of "BattleCanvas" named by its id.</summary>
        private static void BuildBattleCanvas()
        {
            // UIBattleInterface sits on the canvas itself. The panels below are direct children
            // named by id, which is what the canvas.Find calls further down rely on.
            Transform canvas = Create("BattleCanvas", null, typeof(RectTransform), typeof(Canvas), typeof(UIBattleInterface)).transform;
            // The touch controls, laid out as the player customized them (UIModel applies the saved layout).
            UnityEngine.Object.Instantiate(Resources.Load<GameObject>(BattleControlsPath), canvas, false);
            BuildMessageBox(canvas);
            UIBattleInterface hud = canvas.GetComponent<UIBattleInterface>();
            // A new list on every build: one InterfacePanel per id, in BattlePanels order, each
            // with an empty InteractiveHideOnPanelOpened list.
            hud.PanelList = new List<InterfacePanel>();
            foreach (string id in BattlePanels)
            {
                var panel = new InterfacePanel();
                panel.PanelID = id;
                panel.PanelGameObject = Create(id, canvas, typeof(RectTransform));
                panel.InteractiveHideOnPanelOpened = new List<string>();
                hud.PanelList.Add(panel);
            }

            // Found by the name the loop just gave it. Renaming an entry in BattlePanels makes
            // this and the later Find calls for the death, score, scope, round, observe, pause and
            // settings panels return null.
            Transform playerPanel = canvas.Find("PlayerPanel");
            // The panel's behaviour is added to the object the loop created, not to a new child.
            hud.PlayerPanel = playerPanel.gameObject.AddComponent<PlayerUi>();
            hud.PlayerPanel.weaponNameTextField = Label("WeaponName", playerPanel);
            hud.PlayerPanel.weaponAmmoTextField = Label("Ammo", playerPanel);
            hud.PlayerPanel.weaponClipsTextField = Label("Clips", playerPanel);
            hud.PlayerPanel.weaponDurabilityTextField = Label("Durability", playerPanel);
            hud.PlayerPanel.weaponImage = Create("WeaponImage", playerPanel, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            // The slash is a bare RectTransform object that PlayerUi receives.
            hud.PlayerPanel.slash = Create("Slash", playerPanel, typeof(RectTransform));

            PlayerHealthBar health = Create("HealthBar", playerPanel, typeof(RectTransform), typeof(CanvasGroup), typeof(PlayerHealthBar)).GetComponent<PlayerHealthBar>();
            // The group is the CanvasGroup on the health bar's own object. The two sliders below
            // are separate children.
            health._healthBarGroup = health.GetComponent<CanvasGroup>();
            health._healtBarSlider = Create("Slider", health.transform, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
            health._healtBarRedSlider = Create("RedSlider", health.transform, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
            health._healthText = Label("Health", health.transform);
            health._armorText = Label("Armor", health.transform);

            // The detection panel lives inside PlayerPanel. Its WeaponDetectPanel child holds the
            // weapon name and the pick-up button.
            hud.PlayerItemDetectorPanel = Create("ItemDetection", playerPanel, typeof(RectTransform), typeof(PlayerUiItemDetection)).GetComponent<PlayerUiItemDetection>();
            hud.PlayerItemDetectorPanel.WeaponDetectPanel = Create("WeaponDetect", hud.PlayerItemDetectorPanel.transform, typeof(RectTransform));
            hud.PlayerItemDetectorPanel.WeaponName = Label("WeaponName", hud.PlayerItemDetectorPanel.WeaponDetectPanel.transform);
            Text pickLabel;
            // The PickUp button calls the detector's OnCallPickUp; its label is only written to a
            // local.
            ButtonWithLabel("PickUp", hud.PlayerItemDetectorPanel.WeaponDetectPanel.transform, hud.PlayerItemDetectorPanel.OnCallPickUp, out pickLabel);

            hud.PlayerUiCrouching = Create("Crouching", playerPanel, typeof(RectTransform), typeof(PlayerUiCrouching)).GetComponent<PlayerUiCrouching>();
            // The flashbang effect hangs on the canvas itself, not under PlayerPanel as the
            // crouching indicator does.
            hud.PlayerFlashbangEffect = Create("Flashbang", canvas, typeof(RectTransform), typeof(PlayerUiFlashbangEffect)).GetComponent<PlayerUiFlashbangEffect>();
            // These four behaviours are added to the panel objects the loop made for their ids.
            hud.DeathPanel = canvas.Find("DeathPanel").gameObject.AddComponent<DeathUiBehaviour>();
            hud.ScoresPanel = canvas.Find("ScorePanel").gameObject.AddComponent<ScoreUiBehaviour>();
            hud.SniperScopePanel = canvas.Find("SniperScope").gameObject.AddComponent<SniperScopeUiBehaviour>();
            hud.RoundStatusPanel = canvas.Find("RoundStatus").gameObject.AddComponent<RoundStatusUiBehaviour>();

            Transform observePanel = canvas.Find("ObservePanel");
            ObserverUiBehaviour observer = observePanel.gameObject.AddComponent<ObserverUiBehaviour>();
            // KitTemplate is a single row under ObservePanel, carrying
            // ObserverUiCharacterSelection. Only its RectTransform is stored.
            observer.KitTemplate = Create("Kit", observePanel, typeof(RectTransform), typeof(ObserverUiCharacterSelection)).GetComponent<RectTransform>();
            // ButtonWithLabel returns the button for RespawnButton and hands its label out through
            // RespawnButtonText.
            observer.RespawnButton = ButtonWithLabel("Respawn", observePanel, observer.CallRespawnButton, out observer.RespawnButtonText);
            observer.RespawnFillingText = Label("RespawnFilling", observePanel);
            hud.ObserverPanel = observer;

            Transform pausePanel = canvas.Find("PauseMenu");
            PauseMenu pause = pausePanel.gameObject.AddComponent<PauseMenu>();
            pause._tipText = Label("Tip", pausePanel);
            // One local collects the labels of the buttons below, which keep no reference to them.
            Text label;
            ButtonWithLabel("Exit", pausePanel, pause.OnExit, out label);
            ButtonWithLabel("Return", pausePanel, pause.OnReturnToGame, out label);
            // The Pause button sits on the canvas, outside the PauseMenu panel; it calls the HUD's
            // EnablePause.
            ButtonWithLabel("Pause", canvas, hud.EnablePause, out label);
            // Settings and the panel's Close button call the same StateSettingsPanel, with true to
            // open and false to close.
            ButtonWithLabel("Settings", pausePanel, () => hud.StateSettingsPanel(true), out label);

            // The controls settings: look sensitivity and the switches of the aim and fire helpers.
            Transform settingsPanel = canvas.Find("SettingsPanel");
            ControlsSettings controls = settingsPanel.gameObject.AddComponent<ControlsSettings>();
            // The slider and the eight switches go straight under SettingsPanel, each named after
            // the option it holds.
            controls._sensivitySlider = Create("Sensivity", settingsPanel, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
            controls._aimAcceleration = Switch("AimAcceleration", settingsPanel);
            controls._aimHelper = Switch("AimHelper", settingsPanel);
            controls._autohorizon = Switch("Autohorizon", settingsPanel);
            controls._fixedStick = Switch("FixedStick", settingsPanel);
            controls._smartSwitch = Switch("SmartSwitch", settingsPanel);
            controls._autoShoot = Switch("AutoShoot", settingsPanel);
            controls._nativeTouch = Switch("NativeTouch", settingsPanel);
            controls._leftHanderMode = Switch("LeftHanderMode", settingsPanel);
            // An empty array: no object here waits for tutorial completion.
            controls._enableOnTutorialCompleted = new GameObject[0];
            ButtonWithLabel("Close", settingsPanel, () => hud.StateSettingsPanel(false), out label);

            // The battle chat: its button opens the window (hidden at start: the messages, the field and its
            // send button) and counts the messages that come while it is shut; its player list makes a row
            // (PlayerChatElement) per player of the room.
            Transform chat = Create("Chat", canvas, typeof(RectTransform), typeof(ChatUiPanel)).transform;
            // ChatPanel is stored first because the lines below write its fields through
            // hud.ChatPanel.
            hud.ChatPanel = chat.GetComponent<ChatUiPanel>();
            ChatUi window = Create("Window", chat, typeof(RectTransform), typeof(ChatUi)).GetComponent<ChatUi>();
            ScrollRect scroll = Create("Scroll", window.transform, typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
            // SetField fills these fields by name. A renamed field in ChatUi or ChatPlayerListUi
            // would not be flagged when this code is compiled.
            SetField(window, "_scrollRect", scroll);
            SetField(window, "_text", Label("Text", scroll.transform));
            SetField(window, "_field", InputWithLabel("Field", window.transform));
            ButtonWithLabel("Send", window.transform, window.SendChatMessage, out label);
            hud.ChatPanel._chatWindow = window;
            // The Open button's label is what becomes _countMessagesField, the count of messages
            // that arrive while the window is shut.
            ButtonWithLabel("Open", chat, hud.ChatPanel.ToggleChatWindow, out hud.ChatPanel._countMessagesField);
            // A separate "Unread" image next to the button, kept as _notifyObject.
            hud.ChatPanel._notifyObject = Create("Unread", chat, typeof(RectTransform), typeof(Image));
            ChatPlayerListUi players = Create("Players", chat, typeof(RectTransform), typeof(ChatPlayerListUi)).GetComponent<ChatPlayerListUi>();
            hud.ChatPanel._playersWindow = players;
            // The container is the list's own transform, so rows land under Players beside the
            // template.
            SetField(players, "_container", players.transform);
            // The template is a child named "Player" carrying PlayerChatElement.
            SetField(players, "_template", Create("Player", players.transform, typeof(RectTransform), typeof(PlayerChatElement)));
        }

        /// <summary>
        /// A switch is an Image plus a SwitchToggle under the given parent, named as given.
        /// </summary>
        private static SwitchToggle Switch(string name, Transform parent)
        {
            return Create(name, parent, typeof(RectTransform), typeof(Image), typeof(SwitchToggle)).GetComponent<SwitchToggle>();
        }


        /// <summary>
        /// The first-person controller (MSPFps and what it asks for) with its camera, the weapon
        /// camera and the arms' inventory, its fall, jump and footstep sounds.
        /// </summary>
        private static GameObject FirstPersonController(string name, Transform parent, string cameraName)
        {
            // Eleven components are added at creation. InventoryBehaviour, MSPFps and
            // FootstepManager are added only after the camera chain exists, and each gets its
            // references right after it is added.
            GameObject fps = Create(name, parent, typeof(CharacterController), typeof(AudioSource),
                typeof(CrouchingController), typeof(AimingControl), typeof(MedKitController), typeof(PlayerMinimap),
                typeof(ItemDetector), typeof(AudioEffectsListener), typeof(PainHUD), typeof(SimpleCrosshair), typeof(ModelLmLight));
            Transform cameraPoint = Create("CameraPoint", fps.transform).transform;
            // 0.7 m above the controller's origin, the same offset TutorialAhead uses for eye
            // height. A tutorial spawn at y = 2.066 puts the eye at 2.766.
            cameraPoint.localPosition = new Vector3(0f, 0.7f, 0f);
            Camera fpsCamera = Create(cameraName, cameraPoint, typeof(Camera), typeof(AudioListener)).GetComponent<Camera>();
            // Tagged MainCamera, so Unity's Camera.main returns it.
            fpsCamera.gameObject.tag = "MainCamera";
            // The chain runs CameraPoint > camera > WeaponCamera > WeaponShake > Inventory, so the
            // arms follow both the look and the shake animation.
            Camera weaponCamera = Create("WeaponCamera", fpsCamera.transform, typeof(Camera)).GetComponent<Camera>();
            Animation shake = Create("WeaponShake", weaponCamera.transform, typeof(Animation)).GetComponent<Animation>();
            Transform inventory = Create("Inventory", shake.transform).transform;
            InventoryBehaviour inventoryBehaviour = fps.AddComponent<InventoryBehaviour>();
            inventoryBehaviour._inventoryRoot = inventory;
            MSPFps mspFps = fps.AddComponent<MSPFps>();
            mspFps.CameraPoint = cameraPoint;
            // CameraPoint and PlayerCam both get the same transform.
            mspFps.PlayerCam = cameraPoint;
            mspFps.FPSCamera = fpsCamera;
            mspFps.WeaponCamera = weaponCamera;
            mspFps.WeaponShakeAnimRoot = shake;
            // AxeArms and the inventory's _inventoryRoot are the same transform.
            mspFps.AxeArms = inventory;
            // Each sound list holds one clip, loaded by a fixed name under Sounds.
            mspFps.FallImpactSounds = new List<AudioClip> { Resources.Load<AudioClip>("Sounds/FallImpact") };
            mspFps.JumpSound = new List<AudioClip> { Resources.Load<AudioClip>("Sounds/Jump") };
            fps.AddComponent<FootstepManager>().m_FootstepSounds = new List<AudioClip> { Resources.Load<AudioClip>("Sounds/Footstep") };
            return fps;
        }

        /// <summary>
        /// The networked player: the root (NetworkPlayer, PhotonView) with its first-person
        /// controller (MSPFps and what it asks for) and its third-person doll.
        /// </summary>
        private static GameObject BuildPlayerPrefab()
        {
            // The root starts with a PhotonView only. NetworkPlayer and the other root components
            // are added after both children exist.
            GameObject root = Create("NetworkFPSPlayer", null, typeof(PhotonView));
            // Here the controller is "FPSController" and its camera "FPSCamera". The tutorial's
            // player uses "FPSCamera" for the controller and "Camera" for the camera.
            GameObject fps = FirstPersonController("FPSController", root.transform, "FPSCamera");

            GameObject doll = Create("ThirdPerson", root.transform, typeof(Animator), typeof(AudioSource), typeof(BoxCollider),
                typeof(RagdollController), typeof(SceneTitle), typeof(ThirdPersonController), typeof(ThirdPersonCustomizationBehaviour), typeof(TargetibleObject));
            // Tagged EnemyPlayer; the tutorial's targets use EnemyTarget.
            doll.tag = "EnemyPlayer";
            // The soldier's body and legs (material slots 0 and 1 take the team camouflage).
            SkinnedMeshRenderer soldier = Create("Soldier", doll.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
            soldier.sharedMaterials = new[] { new Material((Shader)null), new Material((Shader)null) };
            doll.GetComponent<ThirdPersonController>()._soldierRenderer = soldier;
            // A box 0.6 x 2 x 0.6 centred 1 m up, covering the doll from its feet at 0 to 2 m.
            doll.GetComponent<BoxCollider>().center = new Vector3(0f, 1f, 0f);
            doll.GetComponent<BoxCollider>().size = new Vector3(0.6f, 2f, 0.6f);

            NetworkPlayer player = root.AddComponent<NetworkPlayer>();
            root.AddComponent<PlayerMinimapThirdPerson>();
            root.AddComponent<PlayerVoice>();
            player.ControllerScript = fps.GetComponent<CharacterController>();
            player.ThirdPersonCharacter = doll;
            // The player's target is the doll's TargetibleObject, not anything on the root.
            player._thisTarget = doll.GetComponent<TargetibleObject>();
            return root;
        }

        /// <summary>The first-person hands of a weapon (Resources "Weapon/name"): the behaviour and its animator.</summary>
        private static GameObject BuildWeaponPrefab(string name, Type behaviour)
        {
            // Each weapon gets its given behaviour type plus customization and an ammunition belt;
            // the "Arms" child carries the animator.
            GameObject weapon = Create(name, null, behaviour, typeof(WeaponCustomizationBehaviour), typeof(WeaponAmmunitionBelt));
            Create("Arms", weapon.transform, typeof(Animator));
            // For the five guns this finds the WeaponShooterBehaviour added above, and only then
            // is the barrel built.
            WeaponShooterBehaviour shooter = weapon.GetComponent<WeaponShooterBehaviour>();
            if (shooter != null)
            {
                // The barrel: its muzzle flashes (plain and silenced) and the shell eject point.
                WeaponMuzzleBehaviour muzzle = Create("Muzzle", weapon.transform, typeof(WeaponMuzzleBehaviour)).GetComponent<WeaponMuzzleBehaviour>();
                muzzle.MuzzleEffects = new List<WeaponMuzzle>();
                foreach (WeaponMuzzleType type in new[] { WeaponMuzzleType.Fire, WeaponMuzzleType.Silenced })
                {
                    var effect = new WeaponMuzzle();
                    effect._muzzleType = type;
                    // The flash roots are named after their type plus "Flash", for example
                    // "FireFlash" and "SilencedFlash".
                    effect._muzzleRoot = Create(type + "Flash", muzzle.transform);
                    muzzle.MuzzleEffects.Add(effect);
                }
                // Each gun gets one muzzle and one shell eject point.
                shooter._muzzleFlashes = new List<WeaponMuzzleBehaviour> { muzzle };
                shooter._shellEjecTransform = new List<Transform> { Create("ShellEject", weapon.transform).transform };
            }
            WeaponBehaviour hands = weapon.GetComponent<WeaponBehaviour>();
            // All five impact fields point to the same Sfx/Impact prefab.
            hands.Blood = hands.Sparkle = hands.WoodSfx = hands.WaterSfx = hands.GroundSfx = Resources.Load<GameObject>("Sfx/Impact");
            Transform points = Create("Customization", weapon.transform).transform;
            // One holder per slot under "Customization", each named after and set to its slot.
            foreach (GadgetSlot slot in new[] { GadgetSlot.Sight, GadgetSlot.Muzzle, GadgetSlot.Grip, GadgetSlot.Cage })
                Create(slot.ToString(), points, typeof(WeaponCustomizationHolderBehaviour)).GetComponent<WeaponCustomizationHolderBehaviour>().Slot = slot;
            WeaponMeleeBehaviour melee = weapon.GetComponent<WeaponMeleeBehaviour>();
            if (melee != null)
                melee.SwigAnimationList = new List<string> { "Attack1", "Attack2", "Attack3", "Attack4" };
            return weapon;
        }

        /// <summary>A weapon lying on the ground: the DroppedWeapon item under a trigger.</summary>
        private static GameObject BuildDroppedWeaponPrefab()
        {
            // The dropped weapon has its own PhotonView, a box collider and the DroppedWeapon item
            // on one object, tagged DroppedItem.
            GameObject drop = Create("DroppedWeaponContainer", null, typeof(PhotonView), typeof(BoxCollider), typeof(DroppedWeapon));
            drop.tag = "DroppedItem";
            // The box is a trigger, so players pass through it rather than collide with it.
            drop.GetComponent<BoxCollider>().isTrigger = true;
            return drop;
        }
    }
}
