using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Gameplay;
using CaltaTix.Legion.UI;
using UnityEngine;
using UnityEngine.UI;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>The battle's bomb mode, grenades, C4, medkits, destructibles and effect pools.</summary>
        static partial void BuildBattleModes();

        /// <summary>Where the bomb lies at a bomb-mode round's start, beside the first team's spawn points.</summary>
        public static readonly Vector3 BombSpawnPosition = new Vector3(-15f, 1f, 0f);

        /// <summary>The bomb places A and B (their order is the set point index Quark gets).</summary>
        public static readonly Vector3[] BombPlacePositions = { new Vector3(0f, 1f, -10f), new Vector3(0f, 1f, 10f) };

        /// <summary>A lamp that breaks, beside the first team's spawn points.</summary>
        public static readonly Vector3 LampPosition = new Vector3(-19f, 1f, 0f);

        static partial void BuildBattleModes()
        {
            RegisterModePrefabs();

            // Bomb mode: the bomb's spawn point and the set points with their radar signs (shown in bomb mode only).
            PW_SpawnSystem spawn = Object.FindObjectOfType<PW_SpawnSystem>();
            spawn.BombSpawnPoint = Create("BombSpawn", spawn.transform);
            spawn.BombSpawnPoint.transform.position = BombSpawnPosition;
            spawn.BombSignsRoot = Create("BombSigns", spawn.transform);
            spawn.BombSignsRoot.SetActive(false);
            spawn.BombSetPoints = new List<GameObject>();
            for (int i = 0; i < BombPlacePositions.Length; i++)
            {
                BombPlaceType place = (BombPlaceType)i;
                GameObject point = Create("BombPlace" + place, spawn.transform);
                point.transform.position = BombPlacePositions[i];
                spawn.BombSetPoints.Add(point);
                GameObject sign = Create("Sign" + place, spawn.BombSignsRoot.transform, typeof(BombPlaceRadarItem));
                sign.transform.position = BombPlacePositions[i];
                sign.GetComponent<BombPlaceRadarItem>().BombPlace = place;
            }
            // The bomb controller waits, switched off, until the Quark handler has set it up for a bomb-mode room.
            GameObject handler = Create("QuarkHandler", null, typeof(QuarkHandlerBehaviour));
            BombModeControllerBehaviour bomb = handler.AddComponent<BombModeControllerBehaviour>();
            bomb.enabled = false;
            SetField(bomb, "_explosion", Resources.Load<GameObject>("Sfx/BombExplosion"));
            SetField(bomb, "_explosionLowQuality", Resources.Load<GameObject>("Sfx/BombExplosion"));
            SetField(bomb, "_explosionLifeTime", 3f);

            // A lamp that a blast breaks: its bulb goes out and sparks fly.
            DestructibleProjector lamp = Create("Lamp", null, typeof(DestructibleProjector)).GetComponent<DestructibleProjector>();
            lamp.transform.position = LampPosition;
            lamp.HealthMax = 50f;
            lamp.ParticleSpawnPoint = Create("SparksPoint", lamp.transform).transform;
            lamp.DestroyEffect = Resources.Load<GameObject>("Sfx/LampBreak");
            lamp.HidePerDestroyObjects = new List<GameObject> { Create("Bulb", lamp.transform, typeof(MeshRenderer), typeof(Light)) };

            BuildModesHud(GameObject.Find("BattleCanvas").transform);
        }

        /// <summary>
        /// The HUD of the modes: the popup messages, the bomb icon and progress bar of the player
        /// panel, the medkit button, the grenade button and the name titles (with the bomb marks).
        /// </summary>
        private static void BuildModesHud(Transform canvas)
        {
            UIBattleInterface hud = canvas.GetComponent<UIBattleInterface>();
            Transform playerPanel = hud.PlayerPanel.transform;

            Transform popup = Create("Popup", playerPanel, typeof(RectTransform), typeof(PopupMessageBehaviour)).transform;
            GameObject message = Create("Message", popup, typeof(RectTransform));
            SetField(popup.GetComponent<PopupMessageBehaviour>(), "_panel", message);
            SetField(popup.GetComponent<PopupMessageBehaviour>(), "_text", Label("Text", message.transform));
            SetField(hud.PlayerPanel, "_popupMessage", popup.GetComponent<PopupMessageBehaviour>());
            SetField(hud.PlayerPanel, "_hasBombIcon", Create("BombIcon", playerPanel, typeof(RectTransform), typeof(Image)));
            ProgressBarBehaviour progress = Create("Progress", playerPanel, typeof(RectTransform), typeof(ProgressBarBehaviour)).GetComponent<ProgressBarBehaviour>();
            progress.gameObject.SetActive(false);
            SetField(progress, "_backGroundPanel", progress.GetComponent<RectTransform>());
            SetField(progress, "_progressPanel", Create("Fill", progress.transform, typeof(RectTransform), typeof(Image)).GetComponent<RectTransform>());
            hud.PlayerPanel.GrenadeIcon = Create("GrenadeIcon", playerPanel, typeof(RectTransform), typeof(Image)).GetComponent<Image>();

            // The medkit: its button uses the local player's medkit, its overlay counts the cooldown down.
            PlayerUiMedkit medkit = Create("Medkit", playerPanel, typeof(RectTransform), typeof(Animator), typeof(PlayerUiMedkit)).GetComponent<PlayerUiMedkit>();
            medkit._animator = medkit.GetComponent<Animator>();
            Text label;
            medkit._MedkitButton = ButtonWithLabel("Use", medkit.transform, UseMedkit, out label);
            medkit._medkitIcon = Create("Icon", medkit.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            medkit._reloadWidget = Create("Cooldown", medkit.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            medkit._reloadText = Label("CooldownSeconds", medkit.transform);

            InputHandler input = Object.FindObjectOfType<InputHandler>();
            SetField(input, "_grenadeButton", ButtonWithLabel("Grenade", canvas, input.OnGrenadeButton, out label).gameObject);
            SetField(input, "_medkitButton", medkit._MedkitButton.gameObject);

            Transform titles = Create("Titles", canvas, typeof(RectTransform), typeof(CanvasTitleController)).transform;
            CanvasTitleController titleController = titles.GetComponent<CanvasTitleController>();
            SetField(titleController, "_titleTemplate", Label("Title", titles));
            SetField(titleController, "_bombCarrierIcon", Create("BombCarrier", titles, typeof(RectTransform), typeof(Image)).transform);
            SetField(titleController, "_bombOnGroundIcon", Create("BombOnGround", titles, typeof(RectTransform), typeof(Image)).transform);
        }

        private static void UseMedkit()
        {
            NetworkPlayer player = Utilities.GetCurrentPlayerController();
            if (player != null)
                player.MspFps.UseMedkit();
        }

        /// <summary>
        /// The prefabs the modes load by name: the player with the hands for grenades, C4, medkits and
        /// the bomb; the throwables' hands (Weapon/F1, Weapon/C4) and the thrown objects; the bomb and
        /// its set point; the effects the pools give out.
        /// </summary>
        private static void RegisterModePrefabs()
        {
            Resources.RegisterPrefab("NetworkFPSPlayer", () => AddModeHands(BuildPlayerPrefab()));
            Resources.RegisterPrefab("Weapon/F1", () => BuildThrowableHands("F1", "F1Grenade"));
            Resources.RegisterPrefab("Weapon/C4", () => BuildThrowableHands("C4", "C4Charge"));
            Resources.RegisterPrefab("Weapon/Flashbang", () => BuildThrowableHands("Flashbang", "Flashbang"));
            Resources.RegisterPrefab("Weapon/ContactGrenade", () => BuildThrowableHands("ContactGrenade", "ContactGrenade"));
            Resources.RegisterPrefab("F1Grenade", () => BuildThrown<Grenade>("F1Grenade", 2f));
            Resources.RegisterPrefab("Flashbang", () =>
            {
                GameObject flashbang = BuildThrown<FlashbangGrenade>("Flashbang", 2f, typeof(GrenadeFlashbangEffectShare));
                Explosible explosible = flashbang.GetComponent<Explosible>();
                explosible._weaponName = "Flashbang";
                explosible._isDestructible = false;
                explosible._isDirtness = false;
                explosible.ExplosionSfx = Resources.Load<GameObject>("Sfx/Flash");
                return flashbang;
            });
            Resources.RegisterPrefab("ContactGrenade", () =>
            {
                GameObject contact = BuildThrown<ContactGrenade>("ContactGrenade", 0f);
                contact.GetComponent<Explosible>()._weaponName = "ContactGrenade";
                return contact;
            });
            Resources.RegisterPrefab("C4Charge", () =>
            {
                GameObject charge = BuildThrown<C4>("C4Charge", 0f, typeof(TargetibleObject));
                C4 c4 = charge.GetComponent<C4>();
                c4._weaponName = "C4";
                c4.DefuseSfx = Resources.Load<GameObject>("Sfx/Sparks");
                c4.SignalSound = Resources.Load<AudioClip>("Sounds/C4Beep");
                return charge;
            });

            Resources.RegisterPrefab("BombMode/SetPoint", () =>
            {
                GameObject point = Create("SetPoint", null, typeof(BoxCollider), typeof(ColliderControl));
                point.GetComponent<BoxCollider>().isTrigger = true;
                point.GetComponent<BoxCollider>().center = new Vector3(0f, 1f, 0f);
                point.GetComponent<BoxCollider>().size = new Vector3(6f, 2f, 6f);
                SetZoneCollider(point.GetComponent<ColliderControl>());
                return point;
            });
            Resources.RegisterPrefab("BombMode/Bomb_ground", () =>
            {
                GameObject bomb = Create("Bomb_ground", null, typeof(BoxCollider), typeof(BombOnGroundBehaviour), typeof(bl_MiniMapItem), typeof(BombRadarItem));
                bomb.GetComponent<BoxCollider>().isTrigger = true;
                bomb.GetComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
                bomb.GetComponent<BoxCollider>().size = new Vector3(2f, 1f, 2f);
                SetZoneCollider(bomb.GetComponent<BombOnGroundBehaviour>());
                return bomb;
            });

            // The effects the pools give out: a blast (its sound, light, shake and scorch mark), the bomb's
            // larger blast, a flash, sparks; and a broken lamp's falling glass.
            Resources.RegisterPrefab("Sfx/Explosion", () => BuildEffect("Explosion", 2f, true));
            Resources.RegisterPrefab("Sfx/BombExplosion", () => BuildEffect("BombExplosion", 3f, true));
            Resources.RegisterPrefab("Sfx/Flash", () => BuildEffect("Flash", 1f, false));
            Resources.RegisterPrefab("Sfx/Sparks", () => BuildEffect("Sparks", 1f, false));
            Resources.RegisterPrefab("Sfx/LampBreak", () =>
            {
                GameObject sparks = Create("LampBreak", null, typeof(ParticleSystem), typeof(AudioSource), typeof(SfxRandomSound));
                sparks.GetComponent<SfxRandomSound>().SoundList = new List<AudioClip> { Resources.Load<AudioClip>("Sounds/GlassBreak") };
                return sparks;
            });
        }

        /// <summary>A trigger zone's collider (ColliderControl's private field, as the prefab sets it).</summary>
        private static void SetZoneCollider(ColliderControl zone)
        {
            typeof(ColliderControl).GetField("_collider", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(zone, zone.GetComponent<Collider>());
        }

        /// <summary>The first-person hands of the throwables, the medkit and the bomb, added to the player prefab.</summary>
        private static GameObject AddModeHands(GameObject player)
        {
            MSPFps fps = player.transform.Find("FPSController").GetComponent<MSPFps>();
            Transform arms = fps.AxeArms;
            // The first-person body is the "Player" a contact grenade does not go off on.
            fps.gameObject.tag = "Player";
            GameObject grenadeHands = Hands("GrenadeHands", arms, null, "throw_trigger", "Throw", "OnThrow");
            grenadeHands.AddComponent<GrenadeThrowBehaviour>();
            GameObject c4Hands = Hands("C4Hands", arms, null, "throw_trigger", "Throw", "OnThrow", "explosion_trigger", "Explosion", "OnClickButton");
            c4Hands.AddComponent<GrenadeThrowBehaviour>();
            c4Hands.AddComponent<DetonateBehaviour>();
            SetField(fps, "_grenadeHands", grenadeHands);
            SetField(fps, "_c4Hands", c4Hands);
            SetField(fps, "_injectorHands", Hands("InjectorHands", arms, "Inject"));
            SetField(fps, "_plantBombHands", Hands("PlantBombHands", arms, null));
            SetField(fps, "_diffuseBombHands", Hands("DiffuseBombHands", arms, null));

            // The throwable's model is held in the grenade hands; C4 is laid at the feet, half a metre ahead.
            GrenadeHandSpawner spawner = fps.gameObject.AddComponent<GrenadeHandSpawner>();
            spawner._inventory = fps.GetComponent<InventoryBehaviour>();
            spawner._grenadeSpawnPoint = Create("GrenadeSpawn", grenadeHands.transform).transform;
            spawner._c4SpawnPoint = Create("C4Spawn", fps.transform).transform;
            spawner._c4SpawnPoint.localPosition = new Vector3(0f, -0.95f, 0.5f);
            fps.grenadeHandSpawner = spawner;
            return player;
        }

        /// <summary>Hidden hands with their animator and its controller (state, trigger → state → clip event, …).</summary>
        private static GameObject Hands(string name, Transform parent, string entryState, params string[] triggerStateEvents)
        {
            GameObject hands = Create(name, parent, typeof(Animator), typeof(HandsAnimatorController));
            HandsAnimatorController controller = hands.GetComponent<HandsAnimatorController>();
            controller.EntryState = entryState;
            controller.TriggerStateEvents = triggerStateEvents;
            hands.SetActive(false);
            return hands;
        }

        /// <summary>A throwable's hands (Resources Weapon/name): the model with the object it throws.</summary>
        private static GameObject BuildThrowableHands(string name, string thrown)
        {
            GameObject hands = Create(name, null, typeof(WeaponThrowableBehaviour));
            Create("Arms", hands.transform, typeof(Animator));
            hands.GetComponent<WeaponThrowableBehaviour>()._grenadePrefab = Resources.Load<GameObject>(thrown);
            return hands;
        }

        /// <summary>A thrown explosive (spawned over the network by its name): body, view, fuse, blast radius.</summary>
        private static GameObject BuildThrown<T>(string name, float detonateTime, params System.Type[] more) where T : Explosible
        {
            GameObject thrown = Create(name, null, typeof(PhotonView), typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource));
            thrown.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
            foreach (System.Type type in more)
                thrown.AddComponent(type);
            T explosible = thrown.AddComponent<T>();
            explosible._weaponName = "F1";
            explosible.DetonateTime = detonateTime;
            explosible.ExplosionSfx = Resources.Load<GameObject>("Sfx/Explosion");
            explosible.BounceSounds = new List<AudioClip> { Resources.Load<AudioClip>("Sounds/GrenadeBounce") };
            // Walls and floors block a blast; players and thrown things do not.
            explosible._checkCollidersLayerMask = 1 << LayerMask.NameToLayer("Default");
            return thrown;
        }

        /// <summary>An effect the pools give out: it plays its sound and particles and goes back after its time.</summary>
        private static GameObject BuildEffect(string name, float timeToLife, bool blast)
        {
            GameObject effect = Create(name, null, typeof(AudioSource), typeof(SfxPool), typeof(SfxBase));
            SfxPool pool = effect.GetComponent<SfxPool>();
            pool.TimeToLife = timeToLife;
            pool.Particles = new List<ParticleSystem> { Create("Particles", effect.transform, typeof(ParticleSystem), typeof(SfxOptimization)).GetComponent<ParticleSystem>() };
            effect.GetComponent<SfxBase>().m_ImpactSounds = new List<AudioClip> { Resources.Load<AudioClip>("Sounds/" + name) };
            if (blast)
            {
                SfxController controller = effect.AddComponent<SfxController>();
                controller.destroyScript = pool;
                controller.light = effect.AddComponent<Light>();
                controller.light.intensity = 2f;
                effect.AddComponent<SfxShake>();
                effect.AddComponent<SfxDecal>();
            }
            return effect;
        }
    }
}
