// Stand-in for another client in the battle (the offline Photon stand-in has none): see OpponentClient.
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using LegionServers;
using UnityEngine;

namespace LegionPlayer
{
    /// <summary>
    /// Stands in for another client in the battle (the offline Photon stand-in has none): a player
    /// who enters Photon's and Quark's room and stands where he is placed. As his own client would,
    /// he takes the hits that reach his player object and, dead, reports his death by the shooter.
    /// </summary>
    public class OpponentClient : MonoBehaviour
    {
        private Model _model;
        private PlayerActionParameters _life;

        /// <summary>
        /// The opponent enters both rooms with these ids; his player object (view ids of his owner)
        /// is placed at the position once Quark's room holds him. Null when it never does.
        /// </summary>
        public static NetworkPlayer Join(QuarkServer quark, Model model, int id, string name, Vector3 position)
        {
            PhotonPlayer other = PhotonNetwork.StandIn.AddPlayer(name);
            BattleCommands.AddRoomPlayer(quark, id, name, 1, other.ID);
            if (!EngineLoop.RunUntil(() => model.QuarkTournament.IsPlayerInQuarkRoom(other.ID), 3000))
                return null;
            GameObject prefab = Resources.Load<GameObject>("NetworkFPSPlayer");
            prefab.SetActive(false);
            GameObject remote = (GameObject)Object.Instantiate(prefab, position, Quaternion.identity);
            prefab.SetActive(true);
            remote.GetComponent<PhotonView>().viewID = other.ID * PhotonNetwork.MAX_VIEW_IDS + 1;
            OpponentClient client = remote.AddComponent<OpponentClient>();
            client._model = model;
            client._life = new PlayerActionParameters(model, model.StaticGameData);
            remote.SetActive(true);
            EngineLoop.RunFrames(2);
            return remote.GetComponent<NetworkPlayer>();
        }

        [PunRPC]
        public void Hit(int weaponId, int weaponPower, Vector3 origin, Vector3 direction, int viewID, bool isHead)
        {
            if (_life.IsDead)
                return;
            WeaponTemplate weapon;
            _model.StaticGameData.WeaponTemplates.TryGetValue(weaponId, out weapon);
            _life.TakeDamage(Mathf.Abs(weaponPower), weapon);
            if (_life.IsDead)
            {
                GetComponent<PhotonView>().RPC("OnDeath", PhotonTargets.All, weaponId, weaponPower, origin, direction,
                    PhotonView.Find(viewID).ownerId, isHead, new int[0], string.Empty, 0);
            }
        }
    }
}
