using System;
using System.Collections.Generic;
using System.Reflection;
using Legion.CustomizationUI;
using UnityEngine;
using UnityEngine.UI;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>The battle HUD layout customization panel (CustomizationUI) of the menu.</summary>
        static partial void BuildHudCustomization(Transform canvas);

        /// <summary>The Resources path of the battle controls' prefab (UIModel with its BattleItems).</summary>
        public const string BattleControlsPath = "UI/BattleControls";

        static partial void BuildHudCustomization(Transform canvas)
        {
            MainMenuUiState uiState = canvas.GetComponent<MainMenuUiState>();
            Resources.RegisterPrefab(BattleControlsPath, BuildBattleControls);

            // The main panel's settings button (nothing else opens that screen), the settings
            // screen's button that opens the editor (its ReturnBack goes back to Settings) and its close button.
            Text label;
            ButtonWithLabel("Settings", canvas.Find("MainMenu"),
                () => uiState.ChangeState(MainMenuUiState.UserInterfaceState.Settings), out label);
            ButtonWithLabel("CustomizationUI", canvas.Find("Settings"),
                () => uiState.ChangeState(MainMenuUiState.UserInterfaceState.CustomizationUI), out label);
            ButtonWithLabel("Close", canvas.Find("Settings"), () => uiState.ChangeState(MainMenuUiState.UserInterfaceState.MainMenu), out label);

            // The editor spans the screen; the copies of the controls are placed in its screen bounds.
            Transform panel = canvas.Find("CustomizationUI");
            ((RectTransform)panel).sizeDelta = new Vector2(Screen.width, Screen.height);
            Image green = Create("GreenBackground", panel, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            Transform bounds = Stretch(Create("ScreenBounds", panel, typeof(RectTransform)).transform);

            // The overlay copied onto each control: tint, title (in a frame it shows and hides), scale bar.
            UITemplate template = Create("Template", panel, typeof(RectTransform), typeof(Image), typeof(UITemplate)).GetComponent<UITemplate>();
            Text title = Label("Text", Create("Title", template.transform, typeof(RectTransform)).transform);
            ScaleBar scaleBar = Create("ScaleBar", template.transform, typeof(RectTransform), typeof(ScaleBar)).GetComponent<ScaleBar>();
            ((RectTransform)scaleBar.transform).anchoredPosition = new Vector2(0f, 100f);
            SetField(scaleBar, "_slider", Create("Slider", scaleBar.transform, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>());
            SetField(scaleBar, "_text", Label("Text", scaleBar.transform));
            SetField(template, "_text", title);
            SetField(template, "_scaleBar", scaleBar);
            SetField(template, "_colors", TemplateColors());
            // The slider's persistent listener (UITemplate.OnScaleChange on each copy) is the Player's to call: `send`.

            CustomizeUIController controller = panel.gameObject.AddComponent<CustomizeUIController>();
            SetField(controller, "_uiBattlePrefab", Resources.Load<GameObject>(BattleControlsPath));
            SetField(controller, "_screenBounds", bounds);
            SetField(controller, "_template", template);
            SetField(controller, "_greenBackground", green);
            ButtonWithLabel("Reset", panel, controller.ResetUI, out label);
        }

        /// <summary>
        /// The battle controls the editor copies: the left half's move zone with the stick's socle, and
        /// the fire and reload buttons at the bottom right.
        /// </summary>
        private static GameObject BuildBattleControls()
        {
            GameObject root = Create("BattleControls", null, typeof(RectTransform), typeof(UIModel));
            ((RectTransform)root.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            UIModel model = root.GetComponent<UIModel>();
            model.Items = new List<BattleItem>();

            BattleItem zone = Control("MoveZone", root.transform, CustomizationUIType.ZoneControl, Vector2.zero, new Vector2(0.5f, 1f), Vector2.zero, Vector2.zero);
            zone.IsZoneStickMove = true;
            BattleItem socle = Control("Stick", root.transform, CustomizationUIType.InteractibleControl, new Vector2(0.3f, 0.3f), new Vector2(0.3f, 0.3f), Vector2.zero, new Vector2(200f, 200f));
            socle.IsSocle = true;
            socle.DragType = DragType.Anchor;
            BattleItem fire = Control("Fire", root.transform, CustomizationUIType.InteractibleControl, new Vector2(1f, 0f), new Vector2(1f, 0f), new Vector2(-160f, 160f), new Vector2(140f, 140f));
            fire.CanScale = true;
            BattleItem reload = Control("Reload", root.transform, CustomizationUIType.InteractibleControl, new Vector2(1f, 0f), new Vector2(1f, 0f), new Vector2(-160f, 360f), new Vector2(100f, 100f));
            reload.CanScale = true;
            model.Items.AddRange(new[] { zone, socle, fire, reload });
            return root;
        }

        private static BattleItem Control(string id, Transform parent, CustomizationUIType type, Vector2 anchorMin, Vector2 anchorMax, Vector2 position, Vector2 size)
        {
            GameObject go = Create(id, parent, typeof(RectTransform), typeof(Image), typeof(BattleItem));
            RectTransform rect = (RectTransform)go.transform;
            rect.anchorMin = anchorMin;
            rect.anchorMax = anchorMax;
            rect.anchoredPosition = position;
            rect.sizeDelta = size;
            BattleItem item = go.GetComponent<BattleItem>();
            item.ID = id;
            item.Type = type;
            item.TitleText = id;
            return item;
        }

        private static Transform Stretch(Transform t)
        {
            RectTransform rect = (RectTransform)t;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.sizeDelta = Vector2.zero;
            return t;
        }

        /// <summary>The template's tints (UITemplate.CustomizationColor, a private type): normal and selected per element type.</summary>
        private static Array TemplateColors()
        {
            Type colorType = typeof(UITemplate).GetNestedType("CustomizationColor", BindingFlags.NonPublic);
            CustomizationUIType[] types = { CustomizationUIType.InteractibleControl, CustomizationUIType.ZoneControl, CustomizationUIType.BlockerElement };
            Color[] selected = { Color.green, Color.yellow, Color.red };
            Array colors = Array.CreateInstance(colorType, types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                object color = Activator.CreateInstance(colorType, true);
                colorType.GetField("Type").SetValue(color, types[i]);
                colorType.GetField("NormalColor").SetValue(color, new Color(1f, 1f, 1f, 0.5f));
                colorType.GetField("SelectedColor").SetValue(color, selected[i]);
                colors.SetValue(color, i);
            }
            return colors;
        }
    }
}
