// Stand-in for Photon PUN: PhotonView, a networked object's id, owner and RPCs (run locally).
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
    /// <summary>
    /// The actor number of the owner: viewID / 1000 (0 for an object of the scene).
    /// </summary>
    public int ownerId;

    [SerializeField]
    private int viewIdField;

    public int viewID
    {
        get { return viewIdField; }
        set
        {
            PhotonNetwork.UnregisterView(this);
            SetIdQuietly(value);
            if (value != 0)
            {
                PhotonNetwork.RegisterView(this);
            }
        }
    }

    /// <summary>
    /// True for a view of the local player, and for a scene view (or one whose owner left) on the
    /// master client.
    /// </summary>
    public bool isMine
    {
        get
        {
            bool isOwnerActive = ownerId != 0 && PhotonPlayer.Find(ownerId) != null;
            return ownerId == PhotonNetwork.player.ID || (!isOwnerActive && PhotonNetwork.isMasterClient);
        }
    }

    public PhotonPlayer owner
    {
        get { return PhotonPlayer.Find(ownerId); }
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, target, false, parameters);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        PhotonNetwork.RPC(this, methodName, targetPlayer, false, parameters);
    }

    public static PhotonView Get(Component component)
    {
        return component.GetComponent<PhotonView>();
    }

    public static PhotonView Find(int viewID)
    {
        return PhotonNetwork.FindView(viewID);
    }

    public override string ToString()
    {
        return string.Format("View ({0}) owner {1}", viewIdField, ownerId);
    }

    /// <summary>
    /// Sets the id without touching the registry (PhotonNetwork.Instantiate does this on the prefab).
    /// </summary>
    internal void SetIdQuietly(int value)
    {
        viewIdField = value;
        ownerId = value / PhotonNetwork.MAX_VIEW_IDS;
    }

    private void Awake()
    {
        if (viewIdField != 0)
        {
            PhotonNetwork.RegisterView(this);
        }
    }

    private void OnDestroy()
    {
        PhotonNetwork.UnregisterView(this);
    }
}
