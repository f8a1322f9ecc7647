/*
 * Shows the players in the current tournament room, one PlayerChatElement per player, keyed by
 * player id. Start waits for the room to be ready and then fills the list from the room's players.
 * Join and leave events add or destroy single entries. Mute notifications are forwarded to the
 * matching element.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Quark;
using UnityEngine;
using UnityEngine.UI;

public class ChatPlayerListUi : LegionBehaviour
{
    [SerializeField]
    private GameObject _template;
    [SerializeField]
    private Transform _container;
    private Dictionary<int, PlayerChatElement> _elements = new Dictionary<int, PlayerChatElement>();

    private void Awake() {
        CoreModel.QuarkTournament.OnPlayerJoined += OnPlayerJoined;
        CoreModel.QuarkTournament.OnPlayerLeft += OnPlayerLeft;
    }

    private void OnDestroy() {
        CoreModel.QuarkTournament.OnPlayerJoined -= OnPlayerJoined;
        CoreModel.QuarkTournament.OnPlayerLeft -= OnPlayerLeft;
    }

    public void OnChatUserMuted(int userId, bool status, ChatChannel channel) {
        if (_elements.ContainsKey(userId)) {
            _elements[userId].OnChatUserMuted(userId, status, channel);
        }
    }

    private void OnPlayerLeft(QuarkRoomPlayer quarkRoomPlayer) {
        // Players without an entry are ignored, so a repeated leave event is harmless.
        if (_elements.ContainsKey(quarkRoomPlayer.Id)) {
            Destroy(_elements[quarkRoomPlayer.Id].gameObject);
            _elements.Remove(quarkRoomPlayer.Id);
        }
    }

    private void OnPlayerJoined(QuarkRoomPlayer quarkRoomPlayer) {
        // A player who already has an entry is not added again.
        if (!_elements.ContainsKey(quarkRoomPlayer.Id)) {
            GameObject element = Instantiate(_template);
            // Passing false keeps the template's local layout instead of its world position under
            // the new parent.
            element.transform.SetParent(_container, false);
            PlayerChatElement playerChatElement = element.GetComponent<PlayerChatElement>();
            playerChatElement.SetData(quarkRoomPlayer.Id, quarkRoomPlayer.NameWithClan, quarkRoomPlayer.Rank);
            element.SetActive(true);
            _elements.Add(quarkRoomPlayer.Id, playerChatElement);
        }
    }

    private IEnumerator Start() {
        _template.gameObject.SetActive(false);

        // Polls once per frame until the room reports ready.
        while (!CoreModel.QuarkTournament.IsRoomReady) {
            yield return null;
        }
        _elements.Clear();
        QuarkRoomPlayer[] players = CoreModel.QuarkTournament.Players;
        // The loop pairs child i with players[i], so it relies on the container holding exactly
        // Players.Length children. The initial entries show Name, while players who join later
        // show NameWithClan.
        GameObjectUtils.SetListElementCount(CoreModel.QuarkTournament.Players.Length, _container, _template.gameObject);
        for (int i = 0; i < _container.childCount; i++) {
            Transform child = _container.GetChild(i);
            PlayerChatElement element = child.GetComponent<PlayerChatElement>();
            element.SetData(players[i].Id, players[i].Name, players[i].Rank);
            _elements.Add(players[i].Id, element);
            child.gameObject.SetActive(true);
        }
    }
}
