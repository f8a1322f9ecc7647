/*
 * Grenade that detonates on its first collision with anything not tagged Player.
 */
using UnityEngine;

public class ContactGrenade : Grenade
{
  protected override void OnCollisionEnter(Collision collision)
  {
    base.OnCollisionEnter(collision);
    if (collision.transform.CompareTag("Player"))
      return;
    this.OnDetonate();
  }
}
