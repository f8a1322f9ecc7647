/*
 * Keeps a list of online clan members in the chat panel, one PlayerChatElement per member, keyed
 * by user id. Start, clan updates and incoming chat messages all funnel into UpdatePlayers to
 * rebuild the list. Mute notifications are forwarded to the matching element. The Quark handlers
 * are attached in Awake and detached in OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Quark;
using UnityEngine;
using UnityEngine.UI;

public class ChatClanPlayerListUi : LegionBehaviour
{
    [SerializeField]
    private GameObject _template;
    [SerializeField]
    private Transform _container;

    private Dictionary<int, PlayerChatElement> _elements = new Dictionary<int, PlayerChatElement>();
    private int _countOnlinePlayers;

    private void Awake() {
        CoreModel.Quark.OnClanUpdate += OnClanUpdate;
        CoreModel.Quark.OnChatUserMuted += OnChatUserMuted;
        CoreModel.Quark.OnChatMessageReceive += OnChatMessageReceive;
    }

    private void Start() {
        UpdatePlayers();
    }

    private void OnClanUpdate(int clanId, Clan clan) {
        UpdatePlayers();
    }

    private void OnChatMessageReceive(ChatMessage chatMessage) {
        UpdatePlayers();
    }

    public void OnChatUserMuted(int userId, bool status, ChatChannel channel) {
        if (_elements.ContainsKey(userId)) {
            _elements[userId].OnChatUserMuted(userId, status, channel);
        }
    }

    private void UpdatePlayers() {
        // Outside a clan the list is left exactly as it was.
        if (!CoreModel.IsInClan()) {
            return;
        }

        List<ClanMember> onlinePlayers = CoreModel.Clan.Members.Where(member => member.IsOnline).ToList();

        // A rebuild happens only when the number of online members differs from the last rebuild.
        // Because the stored count starts at 0, an empty online list never triggers one.
        if (_countOnlinePlayers == onlinePlayers.Count) {
            return;
        }

        _countOnlinePlayers = onlinePlayers.Count;
        _elements.Clear();
        // The loop below pairs child i with onlinePlayers[i], so it relies on the container
        // holding exactly onlinePlayers.Count children after this call.
        GameObjectUtils.SetListElementCount(onlinePlayers.Count, _container, _template.gameObject);
        for (int i = 0; i < _container.childCount; i++) {
            Transform child = _container.GetChild(i);
            PlayerChatElement element = child.GetComponent<PlayerChatElement>();
            element.SetData(onlinePlayers[i].UserId, onlinePlayers[i].UserName, onlinePlayers[i].Level);
            // The dictionary was cleared above, so a key collision can only come from the same
            // user id appearing twice in the online list.
            _elements.Add(onlinePlayers[i].UserId, element);
            child.gameObject.SetActive(true);
        }
    }

    private void OnDestroy() {
        CoreModel.Quark.OnClanUpdate -= OnClanUpdate;
        CoreModel.Quark.OnChatUserMuted -= OnChatUserMuted;
        CoreModel.Quark.OnChatMessageReceive -= OnChatMessageReceive;
    }
}
