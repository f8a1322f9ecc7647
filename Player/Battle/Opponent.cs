// Stand-in for another client in the battle (the offline Photon stand-in has none): see OpponentClient.
using System;
using System.Linq;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using LegionServers;
using UnityEngine;
using Object = UnityEngine.Object;

namespace LegionPlayer
{
    /// <summary>
    /// Stands in for another client in the battle (the offline Photon stand-in has none): a player
    /// who enters Photon's and Quark's room with the default primary weapon and stands where he is
    /// placed. As his own client would, he fires at the local player (the damage RPC), reports a
    /// kill by his hand to Quark, takes the hits that reach his player object and, dead, drops his
    /// weapon and reports his death by the shooter.
    /// </summary>
    public class OpponentClient : MonoBehaviour
    {
        private Model _model;
        private QuarkServer _quark;
        private int _id;
        private PlayerActionParameters _life;
        private WeaponTemplate _weapon;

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
            GameObject remote = Spawn("NetworkFPSPlayer", position, other.ID * PhotonNetwork.MAX_VIEW_IDS + 1);
            OpponentClient client = remote.AddComponent<OpponentClient>();
            client._model = model;
            client._quark = quark;
            client._id = id;
            client._weapon = model.StaticGameData.WeaponTemplates.Values.First(w => w.IsDefault && w.Slot == WeaponSlot.Primary);
            client._life = new PlayerActionParameters(model, model.StaticGameData);
            PhotonNetwork.StandIn.ReceivedByOthers += client.Received;
            remote.SetActive(true);
            EngineLoop.RunFrames(2);
            return remote.GetComponent<NetworkPlayer>();
        }

        /// <summary>An object of his from a prefab, inactive, at the position with his view id.</summary>
        private static GameObject Spawn(string prefabName, Vector3 position, int viewId)
        {
            GameObject prefab = Resources.Load<GameObject>(prefabName);
            prefab.SetActive(false);
            GameObject spawned = (GameObject)Object.Instantiate(prefab, position, Quaternion.identity);
            prefab.SetActive(true);
            spawned.GetComponent<PhotonView>().viewID = viewId;
            return spawned;
        }

        /// <summary>
        /// While he lives, he fires his weapon at the target's player object: his client's hit of it
        /// (NetworkPlayer.OnHit, the damage RPC) with the weapon's damage, a body hit.
        /// </summary>
        public void FireAt(NetworkPlayer target)
        {
            if (_life.IsDead)
                return;
            Transform body = target.MspFps.transform;
            GetComponent<NetworkPlayer>().OnHit(_weapon.Id, (int)_weapon.Damage, body, transform.position + Vector3.up * 0.5f, body.position - transform.position, false);
        }

        /// <summary>
        /// An RPC sent to the other clients: a player's death by his hand is his kill, which his
        /// client reports to Quark with the weapon the victim dropped (NetworkPlayer.SendKill).
        /// </summary>
        private void Received(PhotonView view, string method, object[] args)
        {
            int self = GetComponent<PhotonView>().ownerId;
            if (method != "OnDeath" || view.ownerId == self || (int)args[4] != self)
                return;
            int victim = _model.QuarkTournament.GetRoomPlayerByPhotonId(view.ownerId).Id;
            BattleCommands.AddRoomKill(_quark, _id, victim, (int)args[0], 0, (string)args[7], (int)args[8]);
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
                string dropped = DropWeapon();
                GetComponent<PhotonView>().RPC("OnDeath", PhotonTargets.All, weaponId, weaponPower, origin, direction,
                    PhotonView.Find(viewID).ownerId, isHead, new int[0], dropped, dropped.Length > 0 ? _weapon.Id : 0);
            }
        }

        /// <summary>
        /// His weapon falls on the ground below him (NetworkPlayer.CreateDroppedWeapon): a drop of
        /// his with a new hash, which the others learn by its RPC. The hash, or empty over no ground.
        /// </summary>
        private string DropWeapon()
        {
            RaycastHit ground;
            if (!Physics.Raycast(new Ray(transform.position, Vector3.down), out ground, 10, 1 << LayerMask.NameToLayer("Default")))
                return string.Empty;
            PhotonView view = GetComponent<PhotonView>();
            GameObject drop = Spawn("DroppedWeaponContainer", ground.point + Vector3.up * 0.1f, view.viewID + 1);
            drop.SetActive(true);
            string hash = Guid.NewGuid().ToString("N");
            drop.GetComponent<PhotonView>().RPC("SetupDrop", PhotonTargets.All, hash, _weapon.Id, -1, view.owner.name);
            return hash;
        }

        private void OnDestroy()
        {
            PhotonNetwork.StandIn.ReceivedByOthers -= Received;
        }
    }
}
