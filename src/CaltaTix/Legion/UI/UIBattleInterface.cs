/*
 * Controls the battle HUD: it holds panel references, opens and closes InterfacePanel entries by
 * id, and shows kill, level-up and chat events raised by CoreModel.Quark. Awake publishes the
 * static instance and caches reward icons from Resources. Start closes every panel and subscribes
 * to three events, and OnDestroy removes those subscriptions. Reward events are queued, and Update
 * shows at most one every three seconds through ShowReward and ShowKill, which schedules HideKill.
 * Escape toggles Pause, which opens or closes the pause menu and notifies the local player's _fps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.UI
{
    [Serializable]
    public class UIBattleInterface : LegionBehaviour
    {
        /// <summary>
        /// Set in Awake; StatePanel reads it back to look up panels, so the instance that woke last
        /// is the one used.
        /// </summary>
        public static UIBattleInterface instance;

        public PlayerUi PlayerPanel;
        public PlayerUiCrouching PlayerUiCrouching;
        public PlayerUiFlashbangEffect PlayerFlashbangEffect;
        public PlayerUiItemDetection PlayerItemDetectorPanel;
        public UIKillReward KillReward;
        public DeathUiBehaviour DeathPanel;
        public ScoreUiBehaviour ScoresPanel;
        public SniperScopeUiBehaviour SniperScopePanel;
        public ObserverUiBehaviour ObserverPanel;
        public RoundStatusUiBehaviour RoundStatusPanel;
        public UILevelUpReward LevelRewardPanel;
        public MainMenuUiLevelLoader LoadingLevelPanel;
        public ChatUiPanel ChatPanel;

        [SerializeField] private CanvasTitleController _canvasTitleController;

        /// <summary>
        /// Falls back to searching the children when the serialized reference is empty, and keeps
        /// what it finds for later calls.
        /// </summary>
        public CanvasTitleController CanvasTitleController
        {
            get
            {
                if (_canvasTitleController == null)
                {
                    _canvasTitleController = GetComponentInChildren<CanvasTitleController>();
                }
                return _canvasTitleController;
            }
            private set { _canvasTitleController = value; }
        }
        
        /// <summary>
        /// Panels are addressed by their PanelID string; when two panels share an id, StatePanel
        /// and GetPanel act only on the first one in the list.
        /// </summary>
        public List<InterfacePanel> PanelList;


        public AudioClip KillRewardSound;

        /// <summary>
        /// Holds the Time.time at which the last queued reward was shown; Update waits three
        /// seconds from this value before showing the next one.
        /// </summary>
        private float _timeShowReward;


        [SerializeField] private List<RewardSprite> RewardSpritesChached = new List<RewardSprite>();

        /// <summary>
        /// Holds rewards waiting to be shown, in arrival order; OnKIllEvent appends to it and
        /// Update drains it from the front.
        /// </summary>
        private List<Reward> _rewards = new List<Reward>();

        private bool _pause;

        /// <summary>
        /// Every assignment opens or closes the "PauseMenu" panel; the current player's _fps is
        /// told only when both the player and _fps exist.
        /// </summary>
        public bool Pause
        {
            get { return _pause; }
            set
            {
                _pause = value;
                StatePanel("PauseMenu", _pause);

                NetworkPlayer plc = Utilities.GetCurrentPlayerController();
                if (plc == null)
                    return;

                if (plc._fps != null)
                    plc._fps.OnPauseChanged(_pause);
            }
        }

        void Awake()
        {
            instance = this;
            ChacheRewards();
        }

        /// <summary>
        /// Rebuilds the list from every Sprite under Resources "RewardIco", keyed by the sprite
        /// name with "Reward" removed. For example, a sprite named "HeadshotReward" gets the key
        /// "Headshot", which is the name ShowReward passes for RewardType.Headshot. The list is
        /// cleared first, so repeated calls do not create duplicate entries.
        /// </summary>
        private void ChacheRewards()
        {
            if (RewardSpritesChached == null)
            {
                RewardSpritesChached = new List<RewardSprite>();
            }
            else
            {
                RewardSpritesChached.Clear();
            }

            var sprites = Resources.LoadAll<Sprite>("RewardIco");
            foreach (var sprite in sprites)
            {
                RewardSpritesChached.Add(new RewardSprite(sprite, sprite.name.Replace("Reward", string.Empty)));
            }
            Resources.UnloadUnusedAssets();
        }


        /// <summary>
        /// Does a linear search and returns the first entry whose GetRewardName() equals
        /// rewardName, or null; UIKillReward logs an error when it is given null.
        /// </summary>
        public RewardSprite GetRewardSprite(string rewardName)
        {
            foreach (var rewardSprite in RewardSpritesChached)
            {
                if (rewardSprite.GetRewardName() == rewardName)
                {
                    return rewardSprite;
                }
            }
            return null;
        }

        /// <summary>
        /// Calling CloseAllPanels with no exceptions starts the HUD with every panel hidden.
        /// </summary>
        void Start()
        {
            CloseAllPanels();
            CoreModel.Quark.LeveledUp += OnLevelUpRewared;
            CoreModel.Quark.RewardAcquired += OnKIllEvent;
            CoreModel.Quark.OnChatMessageReceive += OnChatMessageReceive;
        }
        private void OnKIllEvent(Reward reward)
        {
            _rewards.Add(reward);
        }
        private void OnLevelUpRewared(LevelUp level)
        {
            ShowNewLevel(level);
        }

        private void OnChatMessageReceive(ChatMessage chatMessage)
        {
            ChatPanel.OnReceiveMessage(chatMessage);
        }


        /// <summary>
        /// Removes the three handlers added in Start, so CoreModel.Quark no longer calls into this
        /// component after it is destroyed.
        /// </summary>
        void OnDestroy()
        {
            CoreModel.Quark.LeveledUp -= OnLevelUpRewared;
            CoreModel.Quark.RewardAcquired -= OnKIllEvent;
            CoreModel.Quark.OnChatMessageReceive -= OnChatMessageReceive;
        }

        /// <summary>
        /// Turns a reward into a localized, color-tagged line and passes it to ShowKill. Types
        /// without a case return before anything is shown or the timer is reset, so Update can show
        /// the next queued reward on the following frame.
        /// </summary>
        private void ShowReward(Reward reward)
        {
            bool sucide = false;
            string interactMessage = string.Empty;

            switch (reward.Type)
            {
                case RewardType.Sucide:
                    sucide = true;
                    interactMessage = "<color=red>" + ScriptLocalization.Get("Sucide") + "</color>";
                    break;
                case RewardType.Kill:
                    interactMessage = ScriptLocalization.Get("Kill");
                    break;
                case RewardType.Assist:
                    interactMessage = "<color=cyan>" + ScriptLocalization.Get("Assist") + "</color>";


                    break;
                case RewardType.DoubleKill:
                    interactMessage = "<color=orange>" + ScriptLocalization.Get("Double kill") + "</color>";

                    break;
                case RewardType.TripleKill:
                    interactMessage = "<color=red>" + ScriptLocalization.Get("Triple kill") + "</color>";


                    break;
                case RewardType.Headshot:
                    interactMessage = "<color=blue>" + ScriptLocalization.Get("Headshot") + "</color>";

                    break;
                case RewardType.LongShot:
                    interactMessage = "<color=green>" + ScriptLocalization.Get("LongShot") + "</color>";

                    break;
                case RewardType.GrenadeKill:
                    interactMessage = "<color=yellow>" + ScriptLocalization.Get("Grenade kill") + "</color>";

                    break;
                case RewardType.MeleeKill:
                    interactMessage = "<color=red>" + ScriptLocalization.Get("Melee kill") + "</color>";
                    break;
                default:
                    return;
            }

            // Soft money is used when it is nonzero: SoftMoney 0 and HardMoney 5 passes 5, while
            // SoftMoney 10 and HardMoney 5 passes 10.
            int Reward = reward.SoftMoney != 0 ? reward.SoftMoney : reward.HardMoney;
            ShowKill(reward.Type.ToString(), interactMessage, reward.Experience, Reward, sucide);
            _timeShowReward = Time.time;
        }

        protected void Update()
        {
            // The front reward is shown and then removed. _timeShowReward starts at 0, so the
            // first reward can appear once Time.time passes three seconds.
            if (_rewards.Count > 0 && Time.time - _timeShowReward > 3f)
            {
                ShowReward(_rewards.FirstOrDefault());
                _rewards.RemoveAt(0);
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Pause = !Pause;
                // The settings panel is closed on every Escape press, whether pause is being
                // turned on or off.
                StateSettingsPanel(false);
            }
        }

        /// <summary>
        /// Closes each panel whose PanelID is not in avoidPanels; for example,
        /// CloseAllPanels("PlayerPanel") hides everything except the player panel. With no
        /// arguments, every panel is closed.
        /// </summary>
        public void CloseAllPanels(params string[] avoidPanels)
        {
            foreach (var interfacePanel in PanelList)
            {
                var stateChange = false;
                foreach (var avoidPanel in avoidPanels)
                {
                    if (interfacePanel.PanelID == avoidPanel)
                    {
                        stateChange = true;
                    }
                }
                if (stateChange)
                {
                    continue;
                }
                interfacePanel.StatePanel(false);
            }
        }

        public void StatePlayerPanel(bool state)
        {
            StatePanel("PlayerPanel", state);
        }

        public void StateDeathPanel(bool state)
        {
            StatePanel("DeathPanel", state);
        }

        public void StateScopePanel(bool state)
        {
            StatePanel("SniperScope", state);
        }

        public void StateObserverPanel(bool state)
        {
            StatePanel("ObservePanel", state);
        }

        public void StateSettingsPanel(bool state)
        {
            StatePanel("SettingsPanel", state);
        }

        public void StatePauseMenuPanel(bool state)
        {
            StatePanel("PauseMenu", state);
        }

        public void StateLoadingPanel(bool state)
        {
            StatePanel("LoadingPanel", state);
        }

        #region Kill reward

        /// <summary>
        /// Serializable field group for the kill reward popup, which ShowKill fills in.
        /// </summary>
        [Serializable]
        public class UIKillReward
        {
            public Animator Animator;
            public Image IconImage;
            public Text KillMessage;
            public Text RewardCount;
            public Text RewardMoneyCount;

            /// <summary>
            /// A null rewardSprite clears the icon and logs an error; the texts are still set and
            /// the "Show" animator trigger still fires.
            /// </summary>
            public void SetKillMessage(RewardSprite rewardSprite, string message, string rewardCount, string moneyCount)
            {
                Sprite icon = null;
                if (rewardSprite != null)
                {
                    icon = rewardSprite.Sprite;
                }
                else
                {
                    Debug.LogError("Sprite of " + message + " soent found!");
                }
                IconImage.sprite = icon;
                KillMessage.text = message;
                RewardCount.text = rewardCount;
                RewardMoneyCount.text = moneyCount;
                Animator.SetTrigger("Show");
            }
        }

        #endregion

        public void ShowKill(string rewardName, string interactMessage, int reward, int moneyReward, bool sucide)
        {
            StatePanel("KIllReward");
            // Cancelling the pending HideKill before scheduling a new one keeps the popup up for
            // three seconds after the latest kill rather than the first.
            CancelInvoke("HideKill");
            Invoke("HideKill", 3f);

            if (KillReward != null)
            {
                KillReward.RewardCount.gameObject.SetActive(reward > 0);
                KillReward.RewardMoneyCount.gameObject.SetActive(moneyReward > 0);
                // Values above zero get a "+" prefix. For example, reward 50 and moneyReward 0
                // give "+50 EXP" and "0", and the zero-valued money text was hidden just above.
                KillReward.SetKillMessage(GetRewardSprite(rewardName), interactMessage, (reward > 0 ? "+" : string.Empty) + reward + " EXP", (moneyReward > 0 ? "+" : string.Empty) + moneyReward);
            }

            if (KillRewardSound != null)
            {
                // The sound is played only when a main camera exists, because it is attached to
                // that camera's transform.
                if (Camera.main != null)
                {
                    PW_AudioSys.instance.Play(KillRewardSound, Camera.main.transform, 1f, 1f, true, false);
                }
            }
        }
        public void HideKill()
        {
            StatePanel("KIllReward", false);
        }

        /// <summary>
        /// Opens the level popup for three seconds, showing the new level number and the rank icon
        /// from Utilities.GetRankIco.
        /// </summary>
        public void ShowNewLevel(LevelUp level)
        {
            StatePanel("LevelReward");
            Invoke("HideLevelReward", 3f);

            if (LevelRewardPanel != null)
            {
                LevelRewardPanel.SetKillMessage(level.NewLevel.ToString(), Utilities.GetRankIco(level));
            }
        }

        public void HideLevelReward()
        {
            StatePanel("LevelReward", false);
        }

        /// <summary>
        /// Returns the first panel with a matching PanelID, or null when none matches.
        /// </summary>
        public InterfacePanel GetPanel(string id)
        {
            foreach (var panel in PanelList)
                if (panel.PanelID == id)
                    return panel;

            return null;
        }

        public void EnablePause()
        {
            Pause = true;
        }

        public void DisablePause()
        {
            Pause = false;
        }

        /// <summary>
        /// Acts on the first panel whose PanelID equals id and then returns; an unknown id does
        /// nothing. Because state defaults to true, StatePanel("X") opens X.
        /// </summary>
        public void StatePanel(string id, bool state = true)
        {
            foreach (var t in PanelList)
            {
                if (t.PanelID != id)
                    continue;

                t.StatePanel(state);
                // When a panel is opened, every panel that lists its id in
                // InteractiveHideOnPanelOpened is closed, provided the opened panel reports
                // IsEnabled. Closing a panel triggers no such cascade.
                if (state)
                {
                    foreach (var m in PanelList)
                    {
                        if (m.InteractiveHideOnPanelOpened.Count <= 0)
                            continue;

                        foreach (var hp in m.InteractiveHideOnPanelOpened)
                        {
                            var hidePanel = instance.GetPanel(hp);
                            if (hidePanel.IsEnabled && hp == id)
                                m.StatePanel(false);
                        }
                    }
                }
                return;
            }
        }
    }
}
