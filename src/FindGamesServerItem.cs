/*
 * One row in the server browser list. Awake rejects the row if any of its eight display references
 * is unassigned, and seeds Data with a shared empty QuarkRoomShort. The owner then assigns Data
 * and calls UpdateData, which fills the name, the localized map and match type, the colour-coded
 * player count and the mode icons. Select switches the background between SelectedColor and black.
 */
using System;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.UI;
using CaltaTix.Legion.Quark;
using UnityEngine;
using UnityEngine.UI;

public class FindGamesServerItem : LegionBehaviour
{
    /// <summary>
    /// A single instance shared by every row, so each row has non-null Data before it is given a
    /// real room.
    /// </summary>
    private static readonly QuarkRoomShort _mockRoomData = new QuarkRoomShort();

    public QuarkRoomShort Data
    {
        get;
        set;
    }

    public Text Name;
    public Text Map;
    public Text MatchType;
    public Text CountOfPlayers;
    public GameObject ManuallyShoot;
    public GameObject HardcoreMod;
    public GameObject AutoChangeMap;
    public GameObject OnlyKnife;

    public Image Background;
    public Color SelectedColor;

    void Awake()
    {
        if (Name == null)
        {
            throw new InvalidOperationException("Name field is null");
        }			
        if (Map == null)
        {
            throw new InvalidOperationException("Map field is null");
        }			
        if (MatchType == null)
        {
            throw new InvalidOperationException("MatchType field is null");
        }			
        if (CountOfPlayers == null)
        {
            throw new InvalidOperationException("CountOfPlayers field is null");
        }
        if (ManuallyShoot == null)
        {
            throw new InvalidOperationException("ManuallyShoot field is null");
        }			
        if (HardcoreMod == null)
        {
            throw new InvalidOperationException("HardcoreMod field is null");
        }			
        if (AutoChangeMap == null)
        {
            throw new InvalidOperationException("AutoChangeMap field is null");
        }
        if (OnlyKnife == null)
        {
            throw new InvalidOperationException("OnlyKnife field is null");
        }
        Data = _mockRoomData;
    }

    public void UpdateData()
    {
        // The map name comes from the static map template looked up by the room's MapId, then
        // localized.
        var mapData = CoreModel.StaticGameData.GetMapTemplate(Data.Params.MapId);
        Name.text = "<color=orange>ID:</color>" + Data.Id.ToString();
        Map.text = I2.Loc.ScriptLocalization.Get(mapData.Name);
        MatchType.text = I2.Loc.ScriptLocalization.Get(Data.RoomType.GetRoundTypeLocalizationString());			
        var color = Color.green;
        // Fill percentage with integer division. 9 of 10 users gives 90, which is above 80, so the
        // count turns red; 8 of 10 gives 80 and stays green. A MaxUsersCount of 0 yields 0 instead
        // of dividing by zero.
        var filled = Data.MaxUsersCount > 0 ? Data.Users * 100 / Data.MaxUsersCount : 0;
        if (filled > 80)
        {
            color = Color.red;
        }
        CountOfPlayers.text = Data.Users +"<color=white>/" + Data.MaxUsersCount + "</color>";
        CountOfPlayers.color = color;
        ManuallyShoot.SetActive(Data.Params.IsManualShoot);
        HardcoreMod.SetActive(Data.Params.IsHardcoreMode);
        AutoChangeMap.SetActive(Data.Params.IsAutoChangeMap);
        OnlyKnife.SetActive(Data.Params.IsOnlyKnife);
        // Bomb mode overrides the match type label written above.
        if (Data.Params.BombMode)
        {
            MatchType.text = I2.Loc.ScriptLocalization.Get(QuarkRoomType.BombMode.GetRoundTypeLocalizationString());
        }
    }

    public void Select(bool select)
    {
        if (select)
        {
            Background.color = SelectedColor;
        }
        else
        {
            // Deselecting always restores black, not the colour the prefab started with.
            Background.color = Color.black;
        }
    }
}
