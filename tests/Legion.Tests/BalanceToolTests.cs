using System.IO;
using System.Linq;
using CaltaTix.Legion.Tools;
using LegionPlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Legion.Tests
{
    [Collection("Program")]
    public class BalanceToolTests
    {
        private readonly Commands _commands = new Commands(TextWriter.Null, null);

        public BalanceToolTests(ProgramFixture program)
        {
            program.ResetEngine();
        }

        /// <summary>Loads the tool and runs frames until both lists are filled from the static data.</summary>
        private static void LoadTool()
        {
            EngineLoop.LoadScene("Balance");
            Assert.True(EngineLoop.RunUntil(() => Texts("BalanceTool/Armors", "Text").Length == 3, 500));
        }

        /// <summary>The text of the named child of each element of a list, in list order.</summary>
        private static string[] Texts(string list, string child)
        {
            Transform container = GameObject.Find(list).transform;
            return Enumerable.Range(0, container.childCount)
                .Select(i => container.GetChild(i).Find(child).GetComponent<Text>().text).ToArray();
        }

        private static Transform Weapon(string name)
        {
            Transform container = GameObject.Find("BalanceTool/Weapons").transform;
            return Enumerable.Range(0, container.childCount).Select(container.GetChild)
                .Single(t => t.Find("Name").GetComponent<Text>().text == "Weapons/WeaponName" + name);
        }

        private static string Figure(string weapon, string child)
        {
            return Weapon(weapon).Find(child).GetComponent<Text>().text;
        }

        [Fact]
        public void ListsPrimaryWeaponsByKillTimeAndArmorsAndGadgetBoostChangesFigures()
        {
            LoadTool();

            Assert.Equal(new[] { "Armor 20%", "Armor 40%", "No armor" }, Texts("BalanceTool/Armors", "Text"));
            Assert.Equal(new[] { "UZI", "AK12", "M870", "SVD" }, Texts("BalanceTool/Weapons", "Name").Select(n => n.Substring("Weapons/WeaponName".Length)));
            Assert.Contains("dmg = 30 hp", Figure("AK12", "Parameters"));
            Assert.Equal("AK12", Weapon("AK12").Find("Icon").GetComponent<Image>().sprite.name);
            Assert.Contains("spd = 600.0 spm", Figure("AK12", "Parameters"));
            Assert.Equal("300.0", Figure("AK12", "MaxDps"));
            Assert.Equal("0.30 sec (4 shots)", Figure("AK12", "KillTime/Value"));
            // Gauges 200 wide: 300 of 600 hps fills half, 0.3 of 2 seconds fills 15%.
            Assert.Equal(100f, ((RectTransform)Weapon("AK12").Find("DistanceDps/Fill")).sizeDelta.x, 3);
            Assert.Equal(30f, ((RectTransform)Weapon("AK12").Find("KillTime/Fill")).sizeDelta.x, 3);

            _commands.Execute("send BalanceTool/Gadgets/Damage EndEdit 50");
            _commands.Execute("send BalanceTool/Gadgets/FireRate EndEdit 25");
            // Text that does not parse keeps the boost and rewrites the field.
            _commands.Execute("send BalanceTool/Gadgets/Damage EndEdit much");
            Assert.Equal("50", GameObject.Find("BalanceTool/Gadgets/Damage").GetComponent<InputField>().text);

            Assert.Contains("dmg = 45 hp", Figure("AK12", "Parameters"));
            Assert.Contains("spd = 750.0 spm", Figure("AK12", "Parameters"));
            Assert.Equal("0.16 sec (3 shots)", Figure("AK12", "KillTime/Value"));
            // SVD and M870 now kill with one shot (no time): the lower damage rate comes first.
            Assert.Equal(new[] { "SVD", "M870", "AK12", "UZI" }, Texts("BalanceTool/Weapons", "Name").Select(n => n.Substring("Weapons/WeaponName".Length)));

            // A boost that takes all damage away leaves shots that never kill.
            _commands.Execute("send BalanceTool/Gadgets/Damage EndEdit -100");
            Assert.Contains("dmg = 0 hp", Figure("AK12", "Parameters"));
        }

        [Fact]
        public void DistanceArmorAndAimingChangeTheFigures()
        {
            LoadTool();

            // Past the optimal 40 m the damage falls linearly over the 80 m falloff to the minimal 18.
            _commands.Execute("send BalanceTool/Distance/Field EndEdit 80");
            Assert.Contains("dmg = 24 hp", Figure("AK12", "Parameters"));
            // Text that does not parse keeps the distance and rewrites the field.
            _commands.Execute("send BalanceTool/Distance/Field EndEdit far");
            Assert.Equal("80", GameObject.Find("BalanceTool/Distance/Field").GetComponent<InputField>().text);
            Assert.Contains("dmg = 24 hp", Figure("AK12", "Parameters"));
            // The slider holds the distance to its 300 m end.
            _commands.Execute("send BalanceTool/Distance/Field EndEdit 500");
            Assert.Equal("300", GameObject.Find("BalanceTool/Distance/Field").GetComponent<InputField>().text);
            Assert.Contains("dmg = 18 hp", Figure("AK12", "Parameters"));

            // A tap on an armor: 20% takes the AK12's 30 hp to 24, 40% to 18.
            _commands.Execute("send BalanceTool/Distance/Field EndEdit 20");
            Commands.Click(Object.FindObjectsOfType<ArmorBalanceElement>().Single(a => a.Armor.Resist == 20).gameObject);
            Assert.Contains("dmg = 24 hp", Figure("AK12", "Parameters"));
            Commands.Click(Object.FindObjectsOfType<ArmorBalanceElement>().Single(a => a.Armor.Name == "HeavyVest").gameObject);
            Assert.Contains("dmg = 18 hp", Figure("AK12", "Parameters"));

            Assert.Contains("disp = 0.1°", Figure("M870", "Parameters"));
            _commands.Execute("click BalanceTool/Aiming");
            Assert.Contains("disp = 0.0°", Figure("M870", "Parameters"));
        }

        [Fact]
        public void UnreachableDataServerLogsTheErrorAndListsNothing()
        {
            string proxy = Scenes.ProxyAddress;
            string logged = null;
            Application.LogCallback onLog = (message, stack, type) =>
            {
                if (type == LogType.Error)
                    logged = message;
            };
            Application.logMessageReceived += onLog;
            try
            {
                Scenes.ProxyAddress = "https://127.0.0.1:1/gateways";
                EngineLoop.LoadScene("Balance");
                Assert.True(EngineLoop.RunUntil(() => logged != null, 500));
                Assert.StartsWith("LEPTON -1001", logged);
                Assert.Single(Object.FindObjectsOfType<WeaponBalanceElement>());
            }
            finally
            {
                Application.logMessageReceived -= onLog;
                Scenes.ProxyAddress = proxy;
            }
        }
    }
}
