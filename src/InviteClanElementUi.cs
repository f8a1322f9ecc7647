/*
 * One row in the clan invite list. It keeps the inviting clan and the notification id. Reject only
 * marks the notification read; accept sends a join request for the clan and then marks it read.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using CaltaTix.Legion;

public class InviteClanElementUi : MonoBehaviour
{
#pragma warning disable 0649
    [SerializeField] private Text _clanName;
    [SerializeField] private Text _descText;
#pragma warning restore 0649

    private ClanBase _currentClan;
    private ClanManager _clanManager;
    private int _notificationId;

    private void Awake()
    {
        _clanManager = FindObjectOfType<ClanManager>();
    }

    public void SetInfo(ClanBase clan, ClanMemberBase user, int id)
    {
        _currentClan = clan;
        _notificationId = id;
        // The name is shown after the clan's colored, bracketed tag.
        _clanName.text = clan.ColoredTagBrackets + " " + clan.Name;
        _descText.text = string.Format(ScriptLocalization.Get("Clans/PlayerInviteYouIntoClan"), user.UserName);
    }

    public void RejectInvite()
    {
        _clanManager.NotificationRead(_notificationId);
    }

    public void AcceptInvite()
    {
        _clanManager.ClanJoin(_currentClan.Id);
        _clanManager.NotificationRead(_notificationId);
    }
}
