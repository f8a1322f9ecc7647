/*
 * Flashbang variant of Explosible: each player reached by the blast gets a flash effect, with a
 * force taken from the attached GrenadeFlashbangEffectShare for that player's body.
 */
using UnityEngine;

public class FlashbangGrenade : Explosible
{
  private GrenadeFlashbangEffectShare _flashbangEffectShare;

  private void Awake()
  {
    this._flashbangEffectShare = this.GetComponent<GrenadeFlashbangEffectShare>();
  }

  protected override void OnDamagePlayer(NetworkPlayer player, Transform playerBody)
  {
    player.OnFlashbangEffect(this._flashbangEffectShare.GetEffectForce(playerBody), playerBody);
  }
}
