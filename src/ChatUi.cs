/*
 * Renders the chat as one rich-text string and sends typed messages to a channel chosen from the
 * game state and the selected tab. While the object is inactive, new lines collect in a buffer;
 * OnEnable appends that buffer to the visible text. Every frame it is enabled, it resets the
 * model's unread counter.
 */
using I2.Loc;
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;

public class ChatUi : LegionBehaviour
{
    [SerializeField]
    private int _maxMessagesCount = 100;

    [SerializeField]
    private Text _text;

    [SerializeField]
    private InputField _field;

    [SerializeField]
    private ScrollRect _scrollRect;

    [SerializeField]
    private ToggleGroup _toggleGroup;

    private LeaklessString _leaklessString;

    private string _messages;

    private int _currentMessagesCount;

    private Toggle[] _channelToggles;

    private LegionStateMachine _stateMachine;

    /// <summary>
    /// The state machine is found on first use and cached afterwards.
    /// </summary>
    private LegionStateMachine stateMachine {get{return _stateMachine ?? (_stateMachine = FindObjectOfType<LegionStateMachine>());}}

    /// <summary>
    /// One builder is created on first use and reused for every message through Clear.
    /// </summary>
    private LeaklessString leaklessString { get { return _leaklessString ?? (_leaklessString = new LeaklessString()); } }

    private void Awake() {
        ClearChat();
        if (_toggleGroup != null) {
            _channelToggles = _toggleGroup.GetComponentsInChildren<Toggle>(true);
        }
    }

    private void OnEnable() {
        PullOfflineMessages();
    }

    private void Update() {
        // Keeps the unread counter at zero for as long as the chat is visible.
        ClearUnreadMessagesCount();
    }

    private void ClearUnreadMessagesCount() {
        CoreModel.UnreadChatMessageCount = 0;
    }

    public void SendChatMessage() {
        if (!string.IsNullOrEmpty(_field.text)) {
            int tabIndex = GetActiveTabIndex();
            // The channel defaults to Battle. In GAME, tabs 0, 1 and 2 map to Battle,
            // BattleTeamChat and Clan, and any other index stays Battle. In MAINMENU the message
            // always goes to Clan.
            ChatChannel receiver = ChatChannel.Battle;
            if (stateMachine.GetCurrentState() == LegionState.GAME) {
                switch (tabIndex) {
                    case 0:
                        receiver = ChatChannel.Battle;
                        break;
                    case 1:
                        receiver = ChatChannel.BattleTeamChat;
                        break;
                    case 2:
                        receiver = ChatChannel.Clan;
                        break;
                }
            }
            else if (stateMachine.GetCurrentState() == LegionState.MAINMENU) {
                receiver = ChatChannel.Clan;
            }

            CoreModel.Quark.SendChatMessage(_field.text, receiver);
            ClearInput();
        }
    }

    public void AddMessage(ChatMessage message) {
        // Each line ends in "\r\n", so cutting after the first '\n' drops the oldest message. The
        // count is checked before it is incremented, so with a maximum of 100 trimming starts at
        // the 102nd message and then removes one line per new message.
        if (_currentMessagesCount > _maxMessagesCount) {
            _text.text = _text.text.Substring(_text.text.IndexOf('\n') + 1);
        }

        string color = "<color=grey>";

        // In team rooms, senders found in the room are coloured blue if they are allies of the
        // local player and red otherwise.
        if (CoreModel.QuarkTournament.RequireTeams && CoreModel.QuarkTournament.IsRoomPlayerExists(message.UserId)) {
            color = CoreModel.LocalQuarkPlayer.IsAlly(message.GetPlayer(CoreModel.QuarkTournament)) ? "<color=#0095FFFF>" : "<color=#A50000FF>";
        }
        string chatType = string.Empty;
        // In game, team and clan messages get a localized channel suffix, and clan messages turn
        // orange.
        if (stateMachine.GetCurrentState() == LegionState.GAME) {
            if (message.Channel == ChatChannel.BattleTeamChat) {
                chatType = " " + ScriptLocalization.Get("ChatSendToTeam");
            } else if (message.Channel == ChatChannel.Clan) {
                color = "<color=orange>";
                chatType = " " + ScriptLocalization.Get("ChatSendToClan");
            }
        }
        else if (CoreModel.IsInClan()) {
            ClanMember member = CoreModel.Clan.GetMemberById(message.UserId);
            if (member != null) {
                switch (member.Role) {
                    case ClanRole.Admin:
                        color = "<color=red>";
                        break;
                    case ClanRole.Moderator:
                        color = "<color=orange>";
                        break;
                    default:
                        color = "<color=grey>";
                        break;
                }
                
                if (member.UserId == CoreModel.Profile.Id) {
                    color = "<color=white>";
                }
            } else {
                color = "<color=red>";
            }
        }

        // A user id of 0 gets no id in brackets.
        string messageFriendCode = message.UserId == 0 ? string.Empty : " (" + message.UserId + ")";
        LeaklessString newMessage = leaklessString.Clear() + color + "<b>" + message.Username + messageFriendCode + chatType + ":</b></color> " + message.GetSafeMessage() + "\r\n";
        
        // Lines arriving while the chat is inactive wait in _messages until PullOfflineMessages
        // runs from OnEnable.
        if (gameObject.activeSelf) {
            _text.text += newMessage;
        } else {
            _messages += newMessage;
        }

        _currentMessagesCount++;
        // Scrolls to the bottom so the newest line is visible.
        _scrollRect.verticalNormalizedPosition = 0f;
    }

    private void PullOfflineMessages() {
        _text.text += _messages;
        _messages = string.Empty;
    }

    private void ClearChat() {
        _text.text = string.Empty;
    }

    private void ClearInput() {
        _field.text = string.Empty;
    }

    private int GetActiveTabIndex() {
        if (_channelToggles == null) {
            return 0;
        }
        for (int i = 0; i < _channelToggles.Length; i++) {
            if (_channelToggles[i].isOn) {
                // Returns the index of the first toggle that is on, or 0 when there are no toggles
                // or none is on.
                return i;
            }
        }
        return 0;
    }
}
