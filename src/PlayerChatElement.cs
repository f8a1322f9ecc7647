/*
 * Renders one chat participant row with a name, a rank icon and a mute toggle that is hidden for
 * the local profile. Toggling flips the local mute state and sends it on the main menu or in-game
 * channel. OnChatUserMuted applies mute changes reported for this row's user.
 */
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;

public class PlayerChatElement : LegionBehaviour
{
    [SerializeField]
    private Text _nicknameField;

    [SerializeField]
    private Image _rankIcon;

    [SerializeField]
    private Image _buttonMuteImage;

    [SerializeField]
    private Sprite _iconMute;

    [SerializeField]
    private Sprite _iconUnmute;

    [SerializeField]
    private GameObject _buttonMute;

    private bool _isMuted;

    private int _userId;
    
    public void OnChatUserMuted(int userId, bool status, ChatChannel channel) {
        if (userId != _userId)
        {
            return;
        }

        SetMuteViewStatus(status);
    }

    public void SetData(int userId, string username, int level) {
        _userId = userId;

        _nicknameField.text = username;
        _rankIcon.sprite = Utilities.GetRankIco(level);

        _buttonMute.SetActive(!(_userId == CoreModel.Profile.Id));
    }

    public void MuteToggle() {
        if (_userId == CoreModel.Profile.Id)
        {
            return;
        }

        // The view state flips before sending, so the request carries the new value.
        SetMuteViewStatus(!_isMuted);
        
        CoreModel.Quark.SendChatMuteUser(_userId, _isMuted, Utilities.IsMainMenu() ? ChatChannel.MainMenu : ChatChannel.InGame);
    }

    private void SetMuteViewStatus(bool status) {
        _isMuted = status;
        _buttonMuteImage.sprite = status ? _iconMute : _iconUnmute;
    }
}
