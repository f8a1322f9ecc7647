/*
 * Sends a clan invite to a player whose numeric id is typed into the input field. It then reports
 * success or failure in a message box.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class SendInviteClanUi : MonoBehaviour
{
    [SerializeField] private InputField _inputField;

    private MainMenuUiMessageBox _message;
    private ClanManager _clanManager;

    private void Awake()
    {
        _clanManager = FindObjectOfType<ClanManager>();
        _message = FindObjectOfType<MainMenuUiMessageBox>();
    }

    public void InvitePlayer()
    {
        int userId;
        // Text that is not a valid int is ignored silently, and the field keeps its text.
        if (!int.TryParse(_inputField.text, out userId))
        {
            return;
        }

        _clanManager.ClanInvite(userId, OnSuccessInvite, OnFailInvite);
        // The field is cleared as soon as the request is sent, before either result callback runs.
        _inputField.text = string.Empty;
    }

    private void OnFailInvite()
    {
        _message.ShowMessageBox(ScriptLocalization.Get("Error"), ScriptLocalization.Get("Clans/PlayerErrorInviteClan"), MainMenuUiMessageBoxType.Message);
    }

    private void OnSuccessInvite()
    {
        _message.ShowMessageBox(ScriptLocalization.Get("Warning"), ScriptLocalization.Get("Clans/PlayerInvitedIntoClan"), MainMenuUiMessageBoxType.Message);
    }
}
