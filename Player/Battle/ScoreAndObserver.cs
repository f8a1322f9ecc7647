/*
 * Builds the battle HUD's score panel, round status, kill log, death screen and observer panel,
 * all under the canvas of the scene's UIBattleInterface. BuildBattleScoreAndObserver is the entry
 * point: it makes those panels stay visible, then runs one builder per panel. Each builder adds
 * child objects with Create, Label and ButtonWithLabel and wires them into the panel component's
 * fields, often by field name through SetField. Rows and icons meant to be copied are made
 * inactive templates. The kill log is built before the observer panel, which receives it;
 * BattleRoundFlow is added only after the round status and its rewards window exist.
 */
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using CaltaTix.Legion.UI;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace LegionPlayer
{
    public static partial class Scenes
    {
        /// <summary>The battle's score table, round status, kill log, death screen and observer.</summary>
        static partial void BuildBattleScoreAndObserver();

        static partial void BuildBattleScoreAndObserver()
        {
            // Every builder below depends on this HUD and on its panel references (ScoresPanel,
            // RoundStatusPanel, DeathPanel, ObserverPanel). If no active UIBattleInterface is
            // found, the next line throws.
            UIBattleInterface hud = Object.FindObjectOfType<UIBattleInterface>();
            Transform canvas = hud.transform;
            // The round timer, the team scores and the round status stay up whatever panel opens.
            hud.GetPanel("ScorePanel").DontHide = true;
            hud.GetPanel("RoundStatus").DontHide = true;

            // Built first because BuildObserverPanel needs this RectTransform to fill the
            // observer's _killLogUI field.
            RectTransform killLog = BuildKillLog(canvas);
            BuildScores(hud.ScoresPanel);
            BuildRoundStatus(hud.RoundStatusPanel);
            BuildDeathScreen(hud.DeathPanel);
            BuildObserverPanel(hud.ObserverPanel, killLog);

            // The kill camera is one ObserverCamera of type KILLCAMERA: its orbiting behaviour.
            ObserverKillCameraBehaviour killCamera = Object.FindObjectOfType<ObserverKillCameraBehaviour>();
            // Only the kill camera's own component is kept as a camera of type KILLCAMERA.
            killCamera.ObserverType = ObserverCameraType.KILLCAMERA;
            // Any other ObserverCamera on the same object is removed. The comparison spares
            // killCamera itself. DestroyImmediate removes them at once, so nothing later in this
            // frame finds them through GetComponents.
            foreach (ObserverCamera camera in killCamera.GetComponents<ObserverCamera>())
            {
                if (camera != killCamera)
                    Object.DestroyImmediate(camera);
            }
            // Added last, because BattleRoundFlow's handlers reach RoundStatusPanel and its
            // RewardsUi through UIBattleInterface.instance, and BuildRoundStatus has just set both
            // up.
            canvas.gameObject.AddComponent<BattleRoundFlow>();
        }

        /// <summary>The kill log: a row per kill (killer, weapon, victim) and a row per notice, newest first.</summary>
        private static RectTransform BuildKillLog(Transform canvas)
        {
            GameObject log = Create("KillLog", canvas, typeof(RectTransform), typeof(KillLogUI));
            KillLogUI logUi = log.GetComponent<KillLogUI>();

            GameObject kill = Create("Kill", log.transform, typeof(RectTransform), typeof(KillLogElementUI));
            // Kept inactive so this row never appears itself; KillLogUI receives it below as
            // defaultListElement, the template for kill rows.
            kill.SetActive(false);
            KillLogElementUI row = kill.GetComponent<KillLogElementUI>();
            row.leftField = Label("Killer", kill.transform);
            row.image = Create("Weapon", kill.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            row.HeadImage = Create("Headshot", kill.transform, typeof(RectTransform), typeof(Image));
            row.rightField = Label("Victim", kill.transform);
            // Colours are RGB in 0–1. (0, 0.58, 1) is a light blue for allies, (0.65, 0, 0) a dark
            // red for enemies, and white is used in deathmatch.
            row.allyTeamPlayerColor = new Color(0f, 0.58f, 1f);
            row.enemyTeamPlayerColor = new Color(0.65f, 0f, 0f);
            row.deathmatchPlayerColor = Color.white;
            logUi.defaultListElement = kill;

            GameObject notice = Create("Notice", log.transform, typeof(RectTransform), typeof(TextLogElementUI));
            // Like the kill row, this notice is an inactive template, handed to
            // defaultTextListElement.
            notice.SetActive(false);
            SetField(notice.GetComponent<TextLogElementUI>(), "_text", Label("Text", notice.transform));
            logUi.defaultTextListElement = notice;
            return log.GetComponent<RectTransform>();
        }

        /// <summary>Round time, frags left, team scores, alive icons, the bomb marks, and the score table.</summary>
        private static void BuildScores(ScoreUiBehaviour scores)
        {
            Transform panel = scores.transform;
            panel.gameObject.AddComponent<CanvasGroup>();
            scores._gameTimeField = Label("Time", panel);
            scores._gameFragsField = Label("Frags", panel);

            // Each of the three sub-panels below (team deathmatch, team squad, bomb) is a separate
            // object. This lets ScoreUiBehaviour show the one the mode needs through the panel
            // field it is given.
            Transform tdm = Create("TeamDeathMatch", panel, typeof(RectTransform)).transform;
            SetField(scores, "_tdmPanel", tdm.gameObject);
            SetField(scores, "_tdmTeam1Score", Label("Team1Score", tdm));
            SetField(scores, "_tdmTeam2Score", Label("Team2Score", tdm));

            Transform squad = Create("TeamSquad", panel, typeof(RectTransform)).transform;
            SetField(scores, "_teamSquadPanel", squad.gameObject);
            SetField(scores, "_team1Score", Label("Team1Score", squad));
            SetField(scores, "_team2Score", Label("Team2Score", squad));
            // Each team gets its own icon template and column; PlayerIcon explains how they are
            // copied.
            SetField(scores, "_team1IconPlayerTemplate", PlayerIcon("Team1Icons", squad));
            SetField(scores, "_team2IconPlayerTemplate", PlayerIcon("Team2Icons", squad));

            Transform bomb = Create("Bomb", panel, typeof(RectTransform)).transform;
            SetField(scores, "_bombPanel", bomb.gameObject);
            SetField(scores, "_bombTeam1Image", Create("Team1", bomb, typeof(RectTransform), typeof(Image)));
            SetField(scores, "_bombTeam2Image", Create("Team2", bomb, typeof(RectTransform), typeof(Image)));

            // ButtonWithLabel requires an out parameter. The label is not used here, and the
            // button only toggles the table through EnableDisableScorePanel.
            Text label;
            ButtonWithLabel("Scores", panel, scores.EnableDisableScorePanel, out label);
            scores._scorePanel = BuildScoreTable(panel);
        }

        /// <summary>A hidden icon under its own column, which ScoreUiBehaviour copies once per place of the team.</summary>
        private static RectTransform PlayerIcon(string column, Transform parent)
        {
            // The column object is the template's parent, so copies made from the icon collect
            // under the right team's column.
            Transform icons = Create(column, parent, typeof(RectTransform)).transform;
            GameObject icon = Create("Icon", icons, typeof(RectTransform), typeof(Image));
            icon.SetActive(false);
            return icon.GetComponent<RectTransform>();
        }

        /// <summary>The table of the room's players: one column, or the player's team and the opponents.</summary>
        private static GameObject BuildScoreTable(Transform panel)
        {
            GameObject table = Create("Table", panel, typeof(RectTransform), typeof(ScoreUiTable));
            ScoreUiTable scoreTable = table.GetComponent<ScoreUiTable>();
            scoreTable._gameTitle = Label("Title", table.transform);
            scoreTable._playerCountLabel = Label("PlayerCount", table.transform);
            scoreTable._serverName = Label("Server", table.transform);
            // Both halves are named "Team": _table holds the player's own team, and _rightTable
            // holds the opponents inside _rightPart. Hiding _rightPart as a whole leaves the
            // single-column layout.
            scoreTable._table = Create("Team", table.transform, typeof(RectTransform));
            scoreTable._rightPart = Create("Opponents", table.transform, typeof(RectTransform));
            scoreTable._rightTable = Create("Team", scoreTable._rightPart.transform, typeof(RectTransform));
            scoreTable._manuallyShoot = Create("ManualShoot", table.transform, typeof(RectTransform));
            scoreTable._hardcoreMode = Create("Hardcore", table.transform, typeof(RectTransform));
            scoreTable._autoChangeMap = Create("AutoChangeMap", table.transform, typeof(RectTransform));
            scoreTable._knifeOnly = Create("KnifeOnly", table.transform, typeof(RectTransform));

            GameObject row = Create("Row", table.transform, typeof(RectTransform), typeof(Image), typeof(ScoreUiTableElement));
            // An inactive row template; ScoreUiTable receives it as _firstTableElement.
            row.SetActive(false);
            ScoreUiTableElement element = row.GetComponent<ScoreUiTableElement>();
            // (1, 0.8, 0) is an amber tint for the local player's row; every other row uses white.
            element.currentPlayerColor = new Color(1f, 0.8f, 0f);
            element.otherPlayersColor = Color.white;
            element.rowBackground = row.GetComponent<Image>();
            element.rankImage = Create("RankIcon", row.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            element.rankText = Label("Rank", row.transform);
            element.nicknameTextField = Label("Name", row.transform);
            element.fragScoreTextField = Label("Kills", row.transform);
            element.deathScoreTextField = Label("Deaths", row.transform);
            scoreTable._firstTableElement = row;
            return table;
        }

        /// <summary>Waiting for players, the round's end and the round's result, then the rewards window.</summary>
        private static void BuildRoundStatus(RoundStatusUiBehaviour status)
        {
            Transform panel = status.transform;
            status.RoundNotStartedUiRoot = Create("WaitingForPlayers", panel, typeof(RectTransform));
            // The text is looked up through I2 Localization by the key "Waiting for players". The
            // key below works the same way.
            Label("Text", status.RoundNotStartedUiRoot.transform).text = ScriptLocalization.Get("Waiting for players");
            status.RoundEndedUiRoot = Create("RoundEnded", panel, typeof(RectTransform), typeof(Animator));
            Label("Text", status.RoundEndedUiRoot.transform).text = ScriptLocalization.Get("Round completed");

            Transform menu = Create("RoundComplete", panel, typeof(RectTransform)).transform;
            status.RoundCompleteUiMenu = menu.gameObject;
            status.RoundCompleteMenuRoundWinnerTypeText = Label("WinnerType", menu);
            status.RoundCompleteMenuTDMWinnedPlayerText = Label("TeamResult", menu);
            status.RoundCompleteMenuTDMWinnedrImage = Create("TeamResultImage", menu, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            status.RoundCompleteMenuWinnedPlayerText = Label("BestPlayer", menu);
            status.RoundCompletedMenuOptionsText = Label("Options", menu);
            status.RoundCompleteMenuNextRoundLabel = Label("NextRound", menu);
            status.RoundCompleteMenuBeginningTimer = Label("Timer", menu);
            status.RoundCompleteBonusLabel = Label("Bonus", menu);

            // The result's tabs, switched on in turn: the result, then (3 s on) the rewards window.
            Transform tabs = Create("Tabs", menu, typeof(RectTransform), typeof(ToggleGroup)).transform;
            // The rewards window is built before the tabs so its GameObject can be given to the
            // second tab as its page.
            status.RewardsUi = BuildRewards(menu);
            // The tab order is the order in which they show.
            status.Tabs = new[] { ResultTab("ResultTab", tabs, null), ResultTab("RewardsTab", tabs, status.RewardsUi.gameObject) };
            // TabsTime has one entry fewer than Tabs, one per change from one tab to the next:
            // with two tabs, the single 3-second value is the time before the rewards tab takes
            // over from the result.
            status.TabsTime = new[] { 3f };
        }

        /// <summary>A tab of the result's toggle group that shows its page while it is on.</summary>
        private static Toggle ResultTab(string name, Transform group, GameObject page)
        {
            Toggle tab = Create(name, group, typeof(RectTransform), typeof(Image), typeof(Toggle)).GetComponent<Toggle>();
            tab.group = group.GetComponent<ToggleGroup>();
            // The result tab passes no page, so its toggle drives nothing. For the rewards tab,
            // SetActive on the page follows the toggle's value. Because the ToggleGroup turns the
            // other tab off, the rewards window is active only while its tab is on.
            if (page != null)
                tab.onValueChanged.AddListener(page.SetActive);
            return tab;
        }

        /// <summary>The battle's rewards: the level and its experience, a row per kind of reward, the columns' totals.</summary>
        private static RewardsUi BuildRewards(Transform menu)
        {
            RewardsUi rewards = Create("Rewards", menu, typeof(RectTransform), typeof(RewardsUi)).GetComponent<RewardsUi>();
            Transform window = rewards.transform;
            // Every RewardsUi and RewardUiElement field below is set by name through SetField, so
            // each string must match a field name of that type exactly.
            rewards.SetField("_currentLevelLabel", Label("Level", window));
            rewards.SetField("_currentLevelImage", Create("LevelIcon", window, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            rewards.SetField("_nextLevelLabel", Label("NextLevel", window));
            rewards.SetField("_nextLevelImage", Create("NextLevelIcon", window, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            rewards.SetField("_experienceLabel", Label("Experience", window));
            rewards.SetField("_experienceSlider", Create("ExperienceBar", window, typeof(RectTransform), typeof(Slider)).GetComponent<Slider>());
            rewards.SetField("_amountExperienceLabel", Label("RoundExperience", window));
            rewards.SetField("_amountMoneyLabel", Label("RoundMoney", window));

            Transform rows = Create("Rows", window, typeof(RectTransform)).transform;
            rewards.SetField("_rewardsContainer", rows);
            // The row and chest objects stay active; they become the _rewardTemplate and
            // _chestTemplate that the rewards window uses.
            GameObject row = Create("Row", rows, typeof(RectTransform), typeof(LayoutElement), typeof(RewardUiElement));
            RewardUiElement element = row.GetComponent<RewardUiElement>();
            element.SetField("_icon", Create("Icon", row.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            element.SetField("_titleText", Label("Title", row.transform));
            element.SetField("_expTitle", Label("ExpTitle", row.transform));
            element.SetField("_expText", Label("Exp", row.transform));
            element.SetField("_moneyImage", Create("MoneyIcon", row.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            element.SetField("_moneyText", Label("Money", row.transform));
            rewards.SetField("_rewardTemplate", row);
            GameObject chest = Create("Chest", rows, typeof(RectTransform), typeof(LayoutElement), typeof(ChestElement));
            chest.GetComponent<ChestElement>().SetField("_playerName", Label("Player", chest.transform));
            chest.GetComponent<ChestElement>().SetField("_chestIcon", Create("Icon", chest.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            chest.GetComponent<ChestElement>().SetField("_chestName", Label("Name", chest.transform));
            rewards.SetField("_chestTemplate", chest);

            // The columns: standard, premium and energy bonus, and the totals without and with premium.
            string[] columns = { "Standard", "Premium", "Energy" };
            string[] fields = { "StandartReward", "PremiumReweward", "EnergyReweward" };
            // A worked example of the names built here. For i = 0 they are
            // "StandartRewardExpiriences" and "StandartRewardSoft". For i = 1 they are
            // "PremiumRewewardExpiriences" and, after Replace, "PremiumRewardSoft". For i = 2 they
            // are "EnergyRewewardExpiriences" and "EnergyRewardSoft".
            for (int i = 0; i < columns.Length; i++)
            {
                Transform column = Create(columns[i], window, typeof(RectTransform), typeof(CanvasGroup)).transform;
                rewards.SetField(fields[i] + "Expiriences", Label("Exp", column));
                rewards.SetField(fields[i].Replace("Reweward", "Reward") + "Soft", Label("Soft", column));
                // Only the standard (i = 0) and premium (i = 1) columns get a CanvasGroup field
                // and a Total line; the energy column gets only its two labels.
                if (i < 2)
                {
                    rewards.SetField(i == 0 ? "StandartRewardCanvas" : "PremiumRewardCanvas", column.GetComponent<CanvasGroup>());
                    rewards.SetField(i == 0 ? "TotalStandartReward" : "TotalPremiumReward", RewardLine("Total", column));
                }
            }
            // Two separate objects, so the window can show either the rated or the not-rated
            // state.
            rewards.SetField("_ratedGameObject", Create("Rated", window, typeof(RectTransform)));
            rewards.SetField("_notRatedGameObject", Create("NotRated", window, typeof(RectTransform)));
            return rewards;
        }

        /// <summary>A line of two counting figures: experience and money.</summary>
        private static RewardUiLine RewardLine(string name, Transform parent)
        {
            RewardUiLine line = Create(name, parent, typeof(RectTransform), typeof(RewardUiLine)).GetComponent<RewardUiLine>();
            var values = new List<RewardUiLineValue>();
            foreach (string figure in new[] { "Exp", "Soft" })
            {
                // RewardUiLineValue is made with new, not added as a component, so each value is a
                // plain object held in the list and not on the scene.
                var value = new RewardUiLineValue();
                value.SetField("_valueText", Label(figure, line.transform));
                values.Add(value);
            }
            // The list holds two entries in the order Exp, then Soft, matching experience and
            // money.
            line.SetField("_rewardValues", values);
            return line;
        }

        /// <summary>The killer: name, id, weapon and its gadgets, health and armour.</summary>
        private static void BuildDeathScreen(DeathUiBehaviour death)
        {
            Transform panel = death.transform;
            death.SecondMessageText = Label("Message", panel);
            // The fixed "Killed by" line is localized once here; the killer's name, weapon and
            // stats go in the fields that follow.
            death.SecondMessageText.text = ScriptLocalization.Get("Killed by");
            death.KillerNameText = Label("Killer", panel);
            death._playerId = Label("KillerId", panel);
            death.WeaponNameText = Label("Weapon", panel);
            death.WeaponIconImage = Create("WeaponIcon", panel, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            death.Unlock1 = Create("Gadget1", panel, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            death.Unlock2 = Create("Gadget2", panel, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            death.Unlock3 = Create("Gadget3", panel, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            death.HealthLabelText = Label("Health", panel);
            death.ArmorGameObject = Create("Armor", panel, typeof(RectTransform));
            // The armour value sits inside ArmorGameObject, so hiding that object also hides the
            // value.
            death.ArmorLabelText = Label("Value", death.ArmorGameObject.transform);
        }

        /// <summary>The observer's kit rows, the switches between the players and cameras, the team change.</summary>
        private static void BuildObserverPanel(ObserverUiBehaviour observer, RectTransform killLog)
        {
            Transform panel = observer.transform;
            // The kill log built first in BuildBattleScoreAndObserver is shared with the observer
            // panel here.
            SetField(observer, "_killLogUI", killLog);
            Text label;
            // Only the change-team button is stored on the observer. The next three buttons are
            // reachable only through their callbacks on ObserverUiBehaviour.
            SetField(observer, "_changeTeamButton", ButtonWithLabel("ChangeTeam", panel, observer.ChangeTeamOpenWindow, out label));
            ButtonWithLabel("NextPlayer", panel, observer.CallNextObserverPlayer, out label);
            ButtonWithLabel("NextCamera", panel, observer.CallNextObserveCamera, out label);
            ButtonWithLabel("PrevCamera", panel, observer.CallPrevObserveCamera, out label);
            // The team choice (its change team panel, hidden: no script opens it): a button per team with the mark of the player's team.
            ChangeTeamUiPanel changeTeam = Create("ChangeTeamPanel", panel, typeof(RectTransform), typeof(ChangeTeamUiPanel)).GetComponent<ChangeTeamUiPanel>();
            changeTeam.gameObject.SetActive(false);
            SetField(observer, "_changeTeamPanel", changeTeam.gameObject);
            // The teams are passed to ChangeTeam as 0 and 1. Each team button gets a "Selected"
            // image as its child, which becomes that team's mark.
            SetField(changeTeam, "_team1Selected", Create("Selected", ButtonWithLabel("Team1", changeTeam.transform, () => changeTeam.ChangeTeam(0), out label).transform, typeof(RectTransform), typeof(Image)));
            SetField(changeTeam, "_team2Selected", Create("Selected", ButtonWithLabel("Team2", changeTeam.transform, () => changeTeam.ChangeTeam(1), out label).transform, typeof(RectTransform), typeof(Image)));

            // KitTemplate must already carry an ObserverUiCharacterSelection. If it does not,
            // GetComponent gives null and the next assignment throws.
            Transform kit = observer.KitTemplate;
            ObserverUiCharacterSelection selection = kit.GetComponent<ObserverUiCharacterSelection>();
            // This link back to the observer is set before the template is filled, so every kit
            // row made from it carries the same reference.
            selection.Observer = observer;
            selection.CharacterNameText = Label("Name", kit);
            selection.CharactedSelectionImage = Create("Frame", kit, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            selection.CharactedSelectionImage2 = Create("Selected", kit, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            selection.CharactedCustomizationImage = Create("Customization", kit, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            selection.PrimaryWeaponImage = Create("PrimaryWeapon", kit, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            selection.RepairButton = Create("Repair", kit, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>();
        }
    }
}
