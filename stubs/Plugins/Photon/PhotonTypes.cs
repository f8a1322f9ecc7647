// Stand-in for Photon PUN: PunRPC, IPunObservable, IPunCallbacks, PhotonMessageInfo and PhotonStream.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

/// <summary>
/// Marks a method that PhotonView.RPC may call by name.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

/// <summary>
/// A component that writes and reads its state on a PhotonStream.
/// </summary>
public interface IPunObservable
{
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

/// <summary>
/// The callbacks PUN sends by name to every MonoBehaviour. Implementing the interface is optional:
/// a method of that name is called either way.
/// </summary>
public interface IPunCallbacks
{
    void OnConnectedToPhoton();
    void OnLeftRoom();
    void OnMasterClientSwitched(PhotonPlayer newMasterClient);
    void OnPhotonCreateRoomFailed(object[] codeAndMsg);
    void OnPhotonJoinRoomFailed(object[] codeAndMsg);
    void OnCreatedRoom();
    void OnJoinedLobby();
    void OnLeftLobby();
    void OnFailedToConnectToPhoton(DisconnectCause cause);
    void OnConnectionFail(DisconnectCause cause);
    void OnDisconnectedFromPhoton();
    void OnPhotonInstantiate(PhotonMessageInfo info);
    void OnReceivedRoomListUpdate();
    void OnJoinedRoom();
    void OnPhotonPlayerConnected(PhotonPlayer newPlayer);
    void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer);
    void OnPhotonRandomJoinFailed(object[] codeAndMsg);
    void OnConnectedToMaster();
    void OnPhotonMaxCccuReached();
    void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged);
    void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps);
    void OnUpdatedFriendList();
    void OnCustomAuthenticationFailed(string debugMessage);
    void OnCustomAuthenticationResponse(Dictionary<string, object> data);
    void OnWebRpcResponse(OperationResponse response);
    void OnOwnershipRequest(object[] viewAndPlayer);
    void OnLobbyStatisticsUpdate();
}

/// <summary>
/// Who sent an RPC or instantiation, when (PhotonNetwork.time), and for which view.
/// </summary>
public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly PhotonView photonView;
    private readonly double time;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        time = timestamp;
        photonView = view;
    }

    public double timestamp
    {
        get { return time; }
    }
}

/// <summary>
/// The values one OnPhotonSerializeView writes or reads, in order.
/// </summary>
public class PhotonStream
{
    private readonly bool write;
    private readonly List<object> data;
    private int readPos;

    public PhotonStream(bool write, object[] incomingData)
    {
        this.write = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting
    {
        get { return write; }
    }

    public int Count
    {
        get { return data.Count; }
    }

    public void Serialize(ref bool value)
    {
        SerializeValue(ref value);
    }

    public void Serialize(ref int value)
    {
        SerializeValue(ref value);
    }

    public void Serialize(ref Vector2 value)
    {
        SerializeValue(ref value);
    }

    public void Serialize(ref Vector3 value)
    {
        SerializeValue(ref value);
    }

    public void Serialize(ref Quaternion value)
    {
        SerializeValue(ref value);
    }

    private void SerializeValue<T>(ref T value)
    {
        if (write)
        {
            data.Add(value);
        }
        else if (data.Count > readPos)
        {
            value = (T)data[readPos];
            readPos++;
        }
    }
}
