/*
 * Runs the server browser screen. On enable it disables Join, starts a room list refresh and
 * repeats one every 15 seconds until disabled. Each refresh clears the selection and shows the
 * loading widget until CoreModel.RoomList stops loading. Every frame, Update mirrors the first ten
 * rooms into a pool of FindGamesServerItem rows, growing or shrinking the pool to match, and drops
 * the selection when the selected row now shows a different room. SetSelected and Join tie a row
 * to the Join button, which hands that row's room Id to Photon_MainMenu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Quark;
using CaltaTix.Legion.UI;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiFindGamesBehaviour : LegionBehaviour
{
    /// <summary>
    /// Upper bound on displayed rows; rooms past the first ten in the list are not shown.
    /// </summary>
    public const int ServersMaximumCap = 10;

    public Image ServerLoadingWidget;
    public GameObject ScrollItem;
    public RectTransform ScrollContent;
    public Button ServerUpdateServerListButton;
    public Button JoinButton;

    private List<FindGamesServerItem> _serverItems;
    private bool _loading;
    private FindGamesServerItem _selectedItem;

    void Awake()
    {
        if (ScrollItem == null)
        {
            throw new InvalidOperationException();
        }
        _serverItems = new List<FindGamesServerItem>();
    }

    void OnEnable()
    {
        Initialize();
    }

    void Initialize()
    {
        JoinButton.interactable = false;

        RefreshServerList();

        // The first repeat fires 15 seconds after enabling, then every 15 seconds. OnDisable
        // cancels it, so enabling again does not stack repeats.
        InvokeRepeating("RepeatRefresh", 15, 15);
    }

    void RepeatRefresh()
    {
        RefreshServerList();
    }

    void OnDisable()
    {
        StopAllCoroutines();
        CancelInvoke("RepeatRefresh");
    }

    public void RefreshServerList()
    {
        StopCoroutine("RefreshServerListCoroutine");
        StartCoroutine(RefreshServerListCoroutine());
    }

    IEnumerator RefreshServerListCoroutine()
    {
        ShowLoading(true);
        CoreModel.RoomList.RefreshRoomlist(0, QuarkRoomType.All);
        // The selection is cleared because row contents may change once the new list arrives.
        if (_selectedItem != null)
        {
            _selectedItem.Select(false);
            _selectedItem = null;
        }
        JoinButton.interactable = false;
        // Polls IsLoading once per frame; the loading widget stays up until it turns false.
        while (CoreModel.RoomList.IsLoading)
        {
            yield return null;
        }
        ShowLoading(false);
    }

    void Update()
    {
        var roomList = CoreModel.RoomList.RoomList;
	
        // Clamps to 0..10: 14 rooms give 10 rows and 3 rooms give 3 rows.
        var itemCount = Mathf.Clamp(roomList.Count, 0, ServersMaximumCap);
        var listCount = itemCount;
        SetItemCount(listCount);
        for (var i = 0; i < itemCount; i++)
        {
            var roomShort = roomList[i];
            var server = _serverItems[i];
            // If the selected row now holds a different room Id, the selection and the Join button
            // are reset, so Join cannot target a room the player did not pick.
            if (server == _selectedItem && server.Data.Id != roomShort.Id)
            {
                _selectedItem.Select(false);
                _selectedItem = null;
                JoinButton.interactable = false;
            }
            server.Data = roomShort;
            server.UpdateData();
            // Rows start inactive in AddOneListElement and are switched on only once filled.
            server.gameObject.SetActive(true);
        }	
    }

    void SetItemCount(int itemCount)
    {
        if (_serverItems.Count == itemCount)
        {
            return;
        }
        // Each pass adds or removes one row until the pool size equals itemCount.
        while (_serverItems.Count != itemCount)
        {
            if (_serverItems.Count > itemCount)
            {
                DestroyOneListElement();
            }
            else
            {
                AddOneListElement();
            }
        }
    }

    void DestroyOneListElement()
    {
        // Rows are always removed from the end, so rows 0..n-1 keep matching room indices.
        var last = _serverItems.Count - 1;
        var lastItem = _serverItems[last];
        _serverItems.Remove(lastItem);
        Destroy(lastItem.gameObject);
    }

    void AddOneListElement()
    {
        var go = (GameObject)Instantiate(ScrollItem.gameObject);
        // Passing false keeps the clone's local layout values instead of preserving its world
        // position under ScrollContent.
        go.transform.SetParent(ScrollContent.transform, false);
        go.gameObject.SetActive(false);
        var serverItem = go.GetComponent<FindGamesServerItem>();
        if (serverItem == null)
        {
            throw new InvalidOperationException("No script found");
        }
        _serverItems.Add(serverItem);
    }

    void ShowLoading(bool enable)
    {
        ServerLoadingWidget.gameObject.SetActive(enable);
        ServerUpdateServerListButton.interactable = !enable;        
    }

    public void SetSelected(FindGamesServerItem item)
    {
        if (_selectedItem != null)
        {
            _selectedItem.Select(false);
        }
        _selectedItem = item;
        // item must be non-null; it is highlighted and Join becomes clickable.
        _selectedItem.Select(true);
        JoinButton.interactable = true;
    }

    public void Join()
    {
        Photon_MainMenu pm = FindObjectOfType<Photon_MainMenu>();
        if (pm == null)
        {
            throw new InvalidOperationException("Can not find Photon_MainMenu");
        }
        // _selectedItem is expected to be set here, since the Join button is made interactable
        // only in SetSelected.
        pm.JoinCustomGame(_selectedItem.Data.Id);
    }
}
