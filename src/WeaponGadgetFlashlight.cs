/*
 * Light attachment whose on/off state drives the light, the optional flare and an on/off click. In
 * the Windows editor the T key toggles it.
 */
using UnityEngine;

public class WeaponGadgetFlashlight : WeaponGadgetBehaviour
{
  public GameObject Flare;
  public Light _light;
  public AudioClip _checkOnSound;
  public AudioClip _checkOffSound;
  private bool _blockedRender;
  private bool _invoked;
  private bool _isOn = true;

  private bool IsOn
  {
    get { return this._isOn; }
    set
    {
      this._isOn = value;
      if (Flare != null)
        this.Flare.gameObject.SetActive(this._isOn);      
      this._light.enabled = this._isOn;
      if (!(this._checkOnSound != null) || !(this._checkOffSound != null))
        return;
      // The click plays at the main camera with a random pitch between 0.9 and 1.1, and only when
      // both clips are assigned.
      PW_AudioSys.instance.Play(this.IsOn ? this._checkOnSound : this._checkOffSound, Camera.main.transform, 1f, Random.Range(0.9f, 1.1f), true);
    }
  }

  private void Start()
  {
    // Syncs the field directly from the light so that startup plays no click.
    this._isOn = this._light.enabled;
  }

  private void Update()
  {
    if (Application.platform != RuntimePlatform.WindowsEditor || !Input.GetKeyDown(KeyCode.T))
      return;
    this.IsOn = !this.IsOn;
  }
}
