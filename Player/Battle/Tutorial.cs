using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Control;
using CaltaTix.Legion.Tutorial;
using CaltaTix.Legion.Tutorial.UI;
using UnityEngine;
using UnityEngine.UI;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>The Tutorial scene (TutorialLoader loads it) and its prefabs.</summary>
        static partial void RegisterTutorialScene();

        /// <summary>Where TutorialBehaviour puts the player (its SpawnPosition): it looks along +x.</summary>
        private static readonly Vector3 TutorialSpawn = new Vector3(2.14f, 2.066f, -5f);

        static partial void RegisterTutorialScene()
        {
            EngineLoop.RegisterScene("Tutorial", BuildTutorial);
            Resources.RegisterPrefab("TutorialPlayer", BuildTutorialPlayerPrefab);
        }

        /// <summary>
        /// The shooting range: the battle HUD and input, the tutorial's overlay, the targets and the
        /// stages (children of "Tutorial" in the order they run). Targets stand 10 m from the player:
        /// the one to look at 30 degrees to the right, the ones to shoot straight ahead and 30 degrees
        /// to the left; the exit is 5 m off to the left of the last one, out of the line of fire.
        /// </summary>
        private static void BuildTutorial()
        {
            Create("AudioSystem", null, typeof(PW_AudioSys));
            BuildAdvice();
            Create("WeaponCustomizationController", null, typeof(WeaponCustomizationController));
            CompleteWeaponViews();
            Create("InputHandler", null, typeof(InputHandler));
            BuildBattleCanvas();
            // The range has no room: its HUD shows no battle chat.
            GameObject.Find("BattleCanvas/Chat").SetActive(false);
            Create("TargetibleManager", null, typeof(TargetibleManager));

            // The overlay: one interface per stage type, shown by the stage that asks for it.
            Transform overlay = Create("TutorialUI", null, typeof(RectTransform), typeof(Canvas), typeof(TutorialUI)).transform;
            ControlsUI controls = Create("Controls", overlay, typeof(RectTransform), typeof(ControlsUI)).GetComponent<ControlsUI>();
            controls.InterfaceType = TutorialUI.UITutorialType.Controls;
            Label("Hint", controls.transform).text = "Touch the screen to start";
            controls.UIButtonDown = Create("Touch", controls.transform, typeof(RectTransform), typeof(Image), typeof(UIButtonDown)).GetComponent<UIButtonDown>();
            LookatTargetUI lookUi = Create("LookatTarget", overlay, typeof(RectTransform), typeof(LookatTargetUI)).GetComponent<LookatTargetUI>();
            lookUi.InterfaceType = TutorialUI.UITutorialType.LookatTarget;
            SetField(lookUi, "_targetsText", Label("Targets", lookUi.transform));
            foreach (TutorialUIBase ui in overlay.GetComponentsInChildren<TutorialUIBase>(true))
                ui.gameObject.SetActive(false);

            GameObject sign = Create("LookTarget", null);
            sign.transform.position = TutorialAhead(30f, 10f);
            TutorialTarget[] shootTargets = { BuildTutorialTarget("TargetA", TutorialAhead(0f, 10f)), BuildTutorialTarget("TargetB", TutorialAhead(-30f, 10f)) };
            EventTrigger exit = Create("Exit", null, typeof(BoxCollider), typeof(EventTrigger)).GetComponent<EventTrigger>();
            exit.GetComponent<BoxCollider>().isTrigger = true;
            exit.GetComponent<BoxCollider>().size = new Vector3(4f, 6f, 4f);
            exit.transform.position = TutorialAhead(-120f, 5f);

            // The stages are made before their root: they wake with the scene (and look the player up
            // a second later), then TutorialBehaviour parks all but the first.
            var stages = new List<GameObject>();
            TutorialStage<ControlTutorial>(stages, "Controls", TutorialUI.UITutorialType.Controls, false, false);
            LookatTarget look = TutorialStage<LookatTarget>(stages, "LookatTarget", TutorialUI.UITutorialType.LookatTarget, false, false);
            look.TargetList = new List<GameObject> { sign };
            KillTargets kill = TutorialStage<KillTargets>(stages, "KillTargets", TutorialUI.UITutorialType.None, true, false);
            kill.TargetList = new List<TutorialTarget>(shootTargets);
            TutorialStage<ReloadWeapon>(stages, "ReloadWeapon", TutorialUI.UITutorialType.None, true, false);
            ZoomWeapon zoom = TutorialStage<ZoomWeapon>(stages, "ZoomWeapon", TutorialUI.UITutorialType.None, true, true);
            SetField(zoom, "_zoomState", true);
            TutorialStage<ChangeWeapon>(stages, "ChangeWeapon", TutorialUI.UITutorialType.None, true, true);
            TutorialStage<TriggerStage>(stages, "GoToExit", TutorialUI.UITutorialType.None, true, true).Triggers = new[] { exit };
            FinalScreen final = TutorialStage<FinalScreen>(stages, "FinalScreen", TutorialUI.UITutorialType.None, false, false);

            GameObject root = Create("Tutorial", null);
            foreach (GameObject stage in stages)
                stage.transform.SetParent(root.transform, false);
            TutorialBehaviour tutorial = root.AddComponent<TutorialBehaviour>();
            tutorial.PlayerPrefab = Resources.Load<GameObject>("TutorialPlayer");
            tutorial.SpawnPosition = TutorialSpawn;
            tutorial.SpawnRotation = new Vector3(0f, 90f, 0f);
            // The last stage's completion ends the tutorial (reported to Quark) before its rewards show.
            var completed = new UnityEngine.Events.UnityEvent();
            completed.AddListener(tutorial.OnTutorialEnd);
            SetField(final, "OnStageCompleted", completed);
        }

        /// <summary>
        /// A stage; its step is its place in the order (the progress marker it saves). What it lets
        /// the player do: look and move always, fire, reload and zoom from the shooting on, switch
        /// weapons from the zoom on.
        /// </summary>
        private static T TutorialStage<T>(List<GameObject> stages, string name, TutorialUI.UITutorialType ui, bool shooting, bool switching) where T : TutorialStageBase
        {
            T stage = Create(name, null, typeof(T)).GetComponent<T>();
            stages.Add(stage.gameObject);
            var settings = new ControlSettings();
            settings.CanFire = settings.CanReloadWeapon = settings.CanZoomAiming = settings.CanThrowGrenade = shooting;
            settings.CanChangeWeapon = switching;
            SetField(stage, "_step", stages.Count);
            SetField(stage, "_controlSettings", settings);
            SetField(stage, "ShowInterface", ui);
            return stage;
        }

        /// <summary>
        /// A target on its stand: the root's TargetAnimationController plays its fall, the
        /// grandchild takes the hits (a box tagged EnemyTarget) and is aimed at once its stage
        /// turns its TargetibleObject on.
        /// </summary>
        private static TutorialTarget BuildTutorialTarget(string name, Vector3 position)
        {
            GameObject root = Create(name, null, typeof(Animator), typeof(TargetAnimationController));
            root.transform.position = position - new Vector3(0f, 1f, 0f);
            SetField(root.GetComponent<TargetAnimationController>(), "_animatorDeath", root.GetComponent<Animator>());
            Transform stand = Create("Stand", root.transform).transform;
            GameObject target = Create("Target", stand, typeof(BoxCollider), typeof(Animator), typeof(TargetibleObject), typeof(TutorialTarget));
            target.tag = "EnemyTarget";
            target.GetComponent<BoxCollider>().center = new Vector3(0f, 1.2f, 0f);
            target.GetComponent<BoxCollider>().size = new Vector3(0.6f, 1.6f, 0.4f);
            target.GetComponent<TargetibleObject>().enabled = false;
            return target.GetComponent<TutorialTarget>();
        }

        /// <summary>The point at the player's eye height, the distance away, the angle to the right of his look.</summary>
        private static Vector3 TutorialAhead(float degrees, float distance)
        {
            Vector3 eye = TutorialSpawn + new Vector3(0f, 0.7f, 0f);
            return eye + Quaternion.Euler(0f, 90f + degrees, 0f) * Vector3.forward * distance;
        }

        /// <summary>
        /// The tutorial's player: TutorialBehaviour takes only the child "FPSCamera", the first-person
        /// controller (MSPFps and what it asks for) with its camera and the arms' inventory.
        /// </summary>
        private static GameObject BuildTutorialPlayerPrefab()
        {
            GameObject root = Create("TutorialPlayer", null);
            GameObject fps = FirstPersonController("FPSCamera", root.transform, "Camera");
            fps.tag = "Player";
            return root;
        }
    }
}
