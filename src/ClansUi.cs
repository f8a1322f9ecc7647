/*
 * Shows or hides the clan tabs according to clan membership and role. The tabs are re-evaluated on
 * enable, whenever CoreModel data updates and whenever a notification is read. Each frame the
 * unread-invite and unread-chat badges are refreshed.
 */
using System.Linq;
using UnityEngine;
using CaltaTix.Legion;
using CaltaTix.Legion.UI;

public class ClansUi : LegionBehaviour
{
    public const int TAB_CLAN_LIST = 0;
    public const int TAB_INVITE_LIST = 1;
    public const int TAB_CREATE_CLAN = 2;
    public const int TAB_CLAN_INFO = 3;
    public const int TAB_CLAN_CHAT = 4;
    public const int TAB_CLAN_INVITE = 5;

#pragma warning disable 0649
    [SerializeField] private NotifyComponent _notifyInvite;
    [SerializeField] private NotifyComponent _notifyChat;
#pragma warning restore 0649

    private TabPanel _tabPanel;

    private void Awake()
    {
        _tabPanel = GetComponent<TabPanel>();
        CoreModel.DataUpdated += OnDataUpdate;
        CoreModel.Quark.OnNotificationRead += OnDataUpdate;
    }

    private void OnEnable()
    {
        UpdateTabs();
    }

    private void UpdateTabs()
    {
        int prevTab = _tabPanel.GetActiveTab();
        _tabPanel.SetVisibleTab(TAB_CREATE_CLAN, !CoreModel.IsInClan());
        _tabPanel.SetVisibleTab(TAB_INVITE_LIST, !CoreModel.IsInClan());
        _tabPanel.SetVisibleTab(TAB_CLAN_INFO, CoreModel.IsInClan());
        _tabPanel.SetVisibleTab(TAB_CLAN_CHAT, CoreModel.IsInClan());
        // The invite tab is shown for any ClanRole value at or below Moderator in the enum's
        // ordering.
        _tabPanel.SetVisibleTab(TAB_CLAN_INVITE, CoreModel.ClanRole <= ClanRole.Moderator);
    // The previous tab is kept if it is still visible. Otherwise members land on clan info and
    // non-members on the clan list.
    if (prevTab >= 0 && _tabPanel.IsTabVisible(prevTab))
        {
            _tabPanel.OpenTab(prevTab);
        }
        else if (CoreModel.IsInClan())
        {
            _tabPanel.OpenTab(TAB_CLAN_INFO);
        }
        else
        {
            _tabPanel.OpenTab(TAB_CLAN_LIST);
        }
    }


    private void OnDataUpdate()
    {
        UpdateTabs();
    }

    private void Update()
    {
        var notifications = CoreModel.Notifications;
        // Counts unread notifications, or 0 when the collection is null.
        var inviteCount = notifications != null ? notifications.Values.Count(notification => !notification.IsRead) : 0;
        _notifyInvite.SetCount(inviteCount);
        _notifyChat.SetCount(CoreModel.UnreadChatMessageCount);
    }

    /// <summary>
    /// Removes the handlers added in Awake so that the shared model stops calling into a destroyed
    /// object.
    /// </summary>
    private void OnDestroy()
    {
        CoreModel.DataUpdated -= OnDataUpdate;
        CoreModel.Quark.OnNotificationRead -= OnDataUpdate;
    }
}
