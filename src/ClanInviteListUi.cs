/*
 * Lists pending clan invites as rows built from a template. UpdateList runs whenever the component
 * is enabled and whenever Quark reports new notifications. It takes every unread notification from
 * CoreModel, reads each one as an invite and fills a row with its clan, its user and the
 * notification id.
 */
using System.Collections.Generic;
using System.Linq;
using CaltaTix.Legion;
using UnityEngine;

public class ClanInviteListUi : LegionBehaviour
{
    [SerializeField]
    private Transform _container;

    [SerializeField]
    private GameObject _template;

    [SerializeField]
    private GameObject _loading;

    [SerializeField]
    private GameObject _noInvitesObject;

    private void Awake()
    {
        CoreModel.Quark.OnNotificationsReceived += OnNotificationsReceived;
        // The loading marker stays up until the first UpdateList.
        _loading.SetActive(true);
    }

    private void OnNotificationsReceived(Dictionary<int, Notification> notifications)
    {
        UpdateList();
    }

    private void OnEnable()
    {
        UpdateList();
    }

    /// <summary>
    /// Обновить список приглашений.
    /// </summary>
    public void UpdateList()
    {
        // With no notification store yet, the list stays empty and the no-invites object is shown.
        var invites = new List<Notification>();
        if (CoreModel.Notifications != null)
        {
            invites = CoreModel.Notifications.Values.Where(notification => !notification.IsRead).ToList();
        }

        int count = invites.Count;
        _noInvitesObject.SetActive(count == 0);
        _loading.SetActive(false);
        GameObjectUtils.SetListElementCount(count, _container, _template);
        for (int i = 0; i < count; i++)
        {
            Transform child = _container.GetChild(i);
            var inviteClanElementUi = child.GetComponent<InviteClanElementUi>();
            Notification notification = invites[i];
            // Every unread notification is read as an invite, whatever its kind.
            Notification.Invite data = notification.GetData<Notification.Invite>();
            inviteClanElementUi.SetInfo(data.Clan, data.User, notification.Id);
        }
    }

    private void OnDestroy()
    {
        CoreModel.Quark.OnNotificationsReceived -= OnNotificationsReceived;
    }
}
