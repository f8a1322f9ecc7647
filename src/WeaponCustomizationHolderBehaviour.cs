/*
 * Concrete mount-point component; each Unity callback only defers to the base class.
 */
using UnityEngine;

public class WeaponCustomizationHolderBehaviour : WeaponCustomizationHolderBase {
  protected override void Awake ()
  {
    base.Awake();
  }
  protected override void Start () {
    base.Start();
  }
  
  protected override void Update () {
    base.Update();
  }
}
