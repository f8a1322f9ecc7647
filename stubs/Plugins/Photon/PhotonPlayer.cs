// Stand-in for Photon PUN: PhotonPlayer, a player of the room (the local one or one a test added).
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class PhotonPlayer
{
    public readonly bool isLocal;
    private int actorID;
    private string nameField;
    private int ping;
    private readonly Hashtable properties = new Hashtable();

    internal PhotonPlayer(bool isLocal, int actorID, string name)
    {
        this.isLocal = isLocal;
        this.actorID = actorID;
        nameField = name;
    }

    /// <summary>
    /// The actor number in the room: 1 for whoever entered first, -1 for the local player outside
    /// a room.
    /// </summary>
    public int ID
    {
        get { return actorID; }
    }

    public string name
    {
        get { return nameField; }
        set { nameField = value; }
    }

    public Hashtable customProperties
    {
        get { return properties; }
    }

    public bool isMasterClient
    {
        get
        {
            Room room = PhotonNetwork.room;
            return room != null && room.masterClientId == actorID;
        }
    }

    /// <summary>
    /// Merges the string keys into this player's properties (a null value removes its key) and
    /// sends OnPhotonPlayerPropertiesChanged(player, properties) at once, as PUN does for the client
    /// that sets them.
    /// </summary>
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        MergeStringKeys(properties, propertiesToSet);
        PhotonHandler.SendMonoMessage("OnPhotonPlayerPropertiesChanged", this, propertiesToSet);
    }

    /// <summary>
    /// The round trip time in milliseconds that SetPing stored for this player.
    /// </summary>
    public int GetPing()
    {
        return ping;
    }

    public void SetPing(int milliseconds)
    {
        ping = milliseconds;
    }

    /// <summary>
    /// Would send the stored ping to the others; offline there is no one to send it to.
    /// </summary>
    public void Flush()
    {
    }

    public static PhotonPlayer Find(int ID)
    {
        return PhotonNetwork.FindPlayer(ID);
    }

    public override string ToString()
    {
        return string.Format("#{0:00} '{1}'{2}", actorID, nameField, isMasterClient ? "(master)" : string.Empty);
    }

    internal void ChangeLocalId(int newId)
    {
        actorID = newId;
    }

    internal static void MergeStringKeys(Hashtable target, Hashtable source)
    {
        // The keys are copied first: the code passes a player's own table back to SetCustomProperties.
        List<object> keys = new List<object>(source.Keys);
        foreach (object key in keys)
        {
            if (!(key is string))
            {
                continue;
            }
            object value = source[key];
            if (value == null)
            {
                target.Remove(key);
            }
            else
            {
                target[key] = value;
            }
        }
    }
}
