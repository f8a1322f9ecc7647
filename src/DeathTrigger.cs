/*
 * Kills a player who enters this trigger. The entering collider must be tagged Player, and its
 * direct parent must carry the NetworkPlayer. Only the owning client calls Die, so each death is
 * issued once.
 */
using UnityEngine;
using CaltaTix.Legion;

public class DeathTrigger : LegionBehaviour {

#region Methods

	private void OnTriggerEnter (Collider other) {

		if (other.CompareTag("Player")) {

			if (other.transform.parent == null) {

				return;
			}

			var player = other.transform.parent.GetComponent<NetworkPlayer>();
			if (player==null) {

				return;
			}

			if (!player.NetworkView.isMine) {

				return;
			}

			player.Die();
		}
	}

#endregion
}
