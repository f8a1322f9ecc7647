/*
 * Passes the explosion damage, truncated to an integer, to the hit player along with the
 * blast-to-player direction.
 */
using UnityEngine;

public class Grenade : Explosible 
{
	protected override void OnDamagePlayer( NetworkPlayer player, Transform playerBody )
	{
		var damage = CalculateDamage(playerBody);
		player.OnHit(GrenadeTemplate.Id, (int) damage, playerBody, transform.position, player.transform.position - transform.position, PhotonView.viewID, false);
	}
}
