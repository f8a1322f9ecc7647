/*
 * Counts chat messages received through Quark and passes each one to the chat panel. The count
 * keeps growing until ClearCountUnreadMessages sets it back to zero. The handler is attached in
 * Awake and removed in OnDestroy.
 */
using CaltaTix.Legion;
using UnityEngine;

public class ChatListener : LegionBehaviour
{
    [SerializeField]
    private ChatUi _chatPanel;

    private int _countUnreadMessages;

    private void Awake() {
        CoreModel.Quark.OnChatMessageReceive += OnChatMessageReceive;
    }

    private void OnChatMessageReceive(ChatMessage chatMessage) {
        _countUnreadMessages++;
        _chatPanel.AddMessage(chatMessage);
    }

    public int CountUnreadMessages { get { return _countUnreadMessages; } }

    public void ClearCountUnreadMessages() {
        _countUnreadMessages = 0;
    }

    private void OnDestroy() {
        CoreModel.Quark.OnChatMessageReceive -= OnChatMessageReceive;
    }
}
