// Stand-in for Photon PUN: Photon.MonoBehaviour, a MonoBehaviour with its photonView.
using UnityEngine;

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// The PhotonView on this GameObject (null when there is none).
        /// </summary>
        public PhotonView photonView
        {
            get { return PhotonView.Get(this); }
        }
    }
}
