/*
 * Fills a clan leaderboard each time the panel is enabled. It asks ClanManager for the clan list,
 * keeps a loading indicator up until the callback arrives, then builds one row per clan from a
 * template. Clicking a row fetches that clan's full data and opens the info window, which is
 * closed again on every enable.
 */
using System.Collections.Generic;
using UnityEngine;
using CaltaTix.Legion;
using CaltaTix.Legion.UI;

public class ClansLeaderboard : LegionBehaviour
{
#pragma warning disable 0649
    [SerializeField] private Transform _container;
    [SerializeField] private GameObject _template;
    [SerializeField] private GameObject _loading;
    [SerializeField] private ClanAboutInfoUi _clanInfoWindow;
#pragma warning restore 0649

    private ClanManager _clanManager;

    private void Awake()
    {
        _clanManager = FindObjectOfType<ClanManager>();
        // The template stays inactive; visible rows come from SetListElementCount.
        _template.SetActive(false);
    }


    private void OnEnable()
    {
        GetClanList();
        OpenClanInfoWindow(false);
    }

    private void GetClanList()
    {
        _clanManager.GetClanList(ClanListReceived);
        _loading.SetActive(true);
    }

    private void ClanListReceived(List<ClanShort> clanShorts)
    {
        // The loop then fills the first clanShorts.Count children in order, matching them to the
        // list by index.
        GameObjectUtils.SetListElementCount(clanShorts.Count, _container, _template);
        for (int i = 0, count = clanShorts.Count; i < count; i++)
        {
            Transform child = _container.GetChild(i);
            ClanElementUi element = child.GetComponent<ClanElementUi>();
            element.SetInfo(clanShorts[i]);
        }

        _loading.SetActive(false);
    }

    public void OnClickClanInfoButton(ClanElementUi clanElement)
    {
        // The loading indicator stays up until OnClanInfoReceived hides it.
        _loading.SetActive(true);
        _clanManager.GetClanInfo(clanElement.Clan.Id, OnClanInfoReceived);
    }

    private void OnClanInfoReceived(Clan clan)
    {
        _loading.SetActive(false);
        _clanInfoWindow.SetClanInfo(clan);
        OpenClanInfoWindow(true);
    }

    private void OpenClanInfoWindow(bool isActive)
    {
        _clanInfoWindow.gameObject.SetActive(isActive);
    }
}
