// Stand-in for Photon PUN: RoomInfo, Room, RoomOptions, TypedLobby and LobbyType.
using System.Collections.Generic;
using ExitGames.Client.Photon;

/// <summary>
/// Options of a room to create.
/// </summary>
public class RoomOptions
{
    public byte maxPlayers;
    public bool isVisible = true;
    public bool isOpen = true;
}

public enum LobbyType : byte
{
    Default = 0,
    SqlLobby = 2,
    AsyncRandomLobby = 3
}

/// <summary>
/// A lobby by name and type; null stands for the default lobby.
/// </summary>
public class TypedLobby
{
    public string Name = string.Empty;
    public LobbyType Type = LobbyType.Default;
}

/// <summary>
/// A room as the lobby lists it.
/// </summary>
public class RoomInfo
{
    internal readonly Dictionary<int, PhotonPlayer> players = new Dictionary<int, PhotonPlayer>();
    internal int masterClientId;
    internal int nextActorId = 1;
    private readonly Hashtable properties = new Hashtable();

    internal RoomInfo(string roomName, RoomOptions options)
    {
        name = roomName;
        if (options != null)
        {
            maxPlayers = options.maxPlayers;
            open = options.isOpen;
            visible = options.isVisible;
        }
        else
        {
            open = true;
            visible = true;
        }
    }

    public string name { get; private set; }

    public int playerCount
    {
        get { return players.Count; }
    }

    /// <summary>
    /// 0 means no limit.
    /// </summary>
    public int maxPlayers { get; private set; }

    public bool open { get; private set; }

    public bool visible { get; private set; }

    public Hashtable customProperties
    {
        get { return properties; }
    }

    public override string ToString()
    {
        return string.Format("Room: '{0}' {1},{2} {3}/{4} players.", name, visible ? "visible" : "hidden", open ? "open" : "closed", playerCount, maxPlayers);
    }
}

/// <summary>
/// The room the client is in (PhotonNetwork.room).
/// </summary>
public class Room : RoomInfo
{
    internal Room(string roomName, RoomOptions options) : base(roomName, options)
    {
    }
}
