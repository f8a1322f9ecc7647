/*
 * Chat button and badge for the in-game panel. Update clears the unread count while the window is
 * open, rewrites the badge text when the count changes, shows the notify object while the count is
 * above zero, and closes the window on Escape. Received messages raise the count only while the
 * window is closed. Mute events are passed on to the player list.
 */
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;

public class ChatUiPanel : LegionBehaviour
{
    [SerializeField]
    public ChatUi _chatWindow;
    [SerializeField]
    public ChatPlayerListUi _playersWindow;
    [SerializeField]
    public Text _countMessagesField;
    [SerializeField]
    public GameObject _notifyObject;


    private int _countMessages;
    private int _lastCountMessages;

    private void Start() {
        _chatWindow.gameObject.SetActive(false);
        CoreModel.Quark.OnChatUserMuted += OnChatUserMuted;
    }

    private void OnDestroy() {
        CoreModel.Quark.OnChatUserMuted -= OnChatUserMuted;
    }

    private void OnChatUserMuted(int userId, bool status, ChatChannel channel) {
        _playersWindow.OnChatUserMuted(userId, status, channel);
    }

    private void Update() {
        if (_chatWindow.gameObject.activeSelf) {
            _countMessages = 0;
        }

        // The text is rewritten only when the count changes, not every frame.
        if (_lastCountMessages != _countMessages) {
            _countMessagesField.text = _countMessages.ToString();
            _lastCountMessages = _countMessages;
        }

        GameObjectUtils.SetActiveFast(_notifyObject, _countMessages > 0);

        if (Input.GetKeyDown(KeyCode.Escape)) {
            _chatWindow.gameObject.SetActive(false);
        }
    }

    public void ToggleChatWindow() {
        _chatWindow.gameObject.SetActive(!_chatWindow.gameObject.activeSelf);
    }

    public void SetCountMessages(int count) {
        // Writes the label directly without touching _countMessages, so the next change of that
        // count overwrites it.
        _countMessagesField.text = count.ToString();
    }

    public void OnReceiveMessage(ChatMessage message) {
        if (!_chatWindow.gameObject.activeSelf) {
            _countMessages++;
        }

        _chatWindow.AddMessage(message);
    }
}
