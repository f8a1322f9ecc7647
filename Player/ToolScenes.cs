using System.Globalization;
using CaltaTix.Legion.Lepton;
using CaltaTix.Legion.Tools;
using CaltaTix.Legion.UI;
using UnityEngine;
using UnityEngine.UI;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>The balance tool's scene.</summary>
        static partial void RegisterToolScenes();

        static partial void RegisterToolScenes()
        {
            EngineLoop.RegisterScene("Balance", BuildBalance);
        }

        /// <summary>
        /// The balance tool: its controller on "BalanceTool", the weapon and armor lists (each
        /// container holds its element template as first child, which SetListElementCount counts),
        /// the distance slider and field, the aiming toggle and the gadget boost, whose three fields
        /// stand in for the inspector where its values were typed.
        /// </summary>
        private static void BuildBalance()
        {
            // The tool reads the static data from the development gateway: point it at the servers' stand-in.
            ProxyGate.DEVELOPMENT = ProxyAddress;

            GameObject root = Create("BalanceTool", null, typeof(RectTransform), typeof(Canvas));
            BalanceController controller = root.AddComponent<BalanceController>();

            // The view data holder's Start needs the core beside it; the tool only reads its weapon views (the menu's).
            GameObject viewData = Create("ViewData", root.transform, typeof(ViewDataHolder));
            AddViewData(viewData.GetComponent<ViewDataHolder>());
            CompleteWeaponViews();
            viewData.SetActive(false);

            Transform weapons = Create("Weapons", root.transform, typeof(RectTransform)).transform;
            WeaponBalanceElement weapon = Create("Weapon", weapons, typeof(RectTransform), typeof(WeaponBalanceElement)).GetComponent<WeaponBalanceElement>();
            SetField(weapon, "_name", Label("Name", weapon.transform));
            SetField(weapon, "_icon", Create("Icon", weapon.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            SetField(weapon, "_parameters", Label("Parameters", weapon.transform));
            SetField(weapon, "_maxDps", Label("MaxDps", weapon.transform));
            SetField(weapon, "_distanceDpsGauge", Gauge("DistanceDps", weapon.transform, 600f));
            SetField(weapon, "_killTimeGauge", Gauge("KillTime", weapon.transform, 2f));

            Transform armors = Create("Armors", root.transform, typeof(RectTransform)).transform;
            ArmorBalanceElement armor = Create("Armor", armors, typeof(RectTransform), typeof(Image), typeof(Button), typeof(ArmorBalanceElement)).GetComponent<ArmorBalanceElement>();
            SetField(armor, "_text", Label("Text", armor.transform));
            RowListen(armor.gameObject, controller, "OnArmorSelectChanged", armor);

            Transform distance = Create("Distance", root.transform, typeof(RectTransform)).transform;
            Slider slider = Create("Slider", distance, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>();
            slider.maxValue = 300f;
            slider.value = 20f;
            slider.onValueChanged.AddListener(value => controller.OnDistanceChanged(slider));
            InputField field = InputWithLabel("Field", distance);
            field.onEndEdit.AddListener(text => controller.OnDistanceChanged(field));

            Toggle aiming = Create("Aiming", root.transform, typeof(RectTransform), typeof(Toggle)).GetComponent<Toggle>();
            Label("Label", aiming.transform).text = "Aiming";
            aiming.onValueChanged.AddListener(controller.OnAimingChanged);

            // A gadget field takes a number (the boost's field of its name); other text keeps the value and shows it again.
            GadgetBoost boost = Create("Gadgets", root.transform, typeof(RectTransform), typeof(GadgetBoost)).GetComponent<GadgetBoost>();
            foreach (string name in new[] { "FireRate", "Damage", "Accuracy" })
            {
                System.Reflection.FieldInfo value = typeof(GadgetBoost).GetField(name);
                InputField gadget = InputWithLabel(name, boost.transform);
                gadget.onEndEdit.AddListener(text =>
                {
                    value.SetValue(boost, Parse(text, (float)value.GetValue(boost)));
                    gadget.text = ((float)value.GetValue(boost)).ToString(CultureInfo.InvariantCulture);
                    controller.OnGadgetsChanged(boost);
                });
            }

            SetField(controller, "_viewDataHolder", viewData);
            SetField(controller, "_weaponListContainer", weapons);
            SetField(controller, "_weaponListElement", weapon);
            SetField(controller, "_armorListContainer", armors);
            SetField(controller, "_armorListElement", armor);
            SetField(controller, "_gadgetBoost", boost);
            SetField(controller, "_distanceSlider", slider);
            SetField(controller, "_distanceField", field);
            SetField(controller, "_aimingToggle", aiming);
        }

        /// <summary>A gauge from 0 to max, 200 wide, with its fill bar and value text.</summary>
        private static BalanceGauge Gauge(string name, Transform parent, float max)
        {
            GameObject go = Create(name, parent, typeof(RectTransform), typeof(BalanceGauge));
            ((RectTransform)go.transform).sizeDelta = new Vector2(200f, 20f);
            BalanceGauge gauge = go.GetComponent<BalanceGauge>();
            SetField(gauge, "_maxValue", max);
            SetField(gauge, "_gauge", Create("Fill", go.transform, typeof(RectTransform), typeof(Image)).transform);
            SetField(gauge, "_valueText", Label("Value", go.transform));
            return gauge;
        }

        private static float Parse(string text, float previous)
        {
            float value;
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : previous;
        }
    }
}
