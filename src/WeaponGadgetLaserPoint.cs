/*
 * Laser sight attachment. While enabled it owns a world-space dot instance spawned from
 * _laserPoint, and each frame it casts a ray along its forward axis to place, orient and size that
 * dot on whatever it hits. IsOn switches the ray, flare and dot renderer together and plays a
 * click, and OptimizeGadget turns it all off. The dot is destroyed on disable and on destroy, and
 * recreated on the next enable.
 */
using UnityEngine;

public class WeaponGadgetLaserPoint : WeaponGadgetBehaviour
{
  public GameObject _laserFlare;
  public GameObject _laserPoint;
  public GameObject _laserRay;
  private GameObject _laserPointUse;
  public AudioClip _checkOnSound;
  public AudioClip _checkOffSound;
  public LayerMask LayerMask;
  private bool _blockedRender;
  private bool _invoked;
  private Collider _currentHitCollider;
  [Range(0.0f, 300f)]
  public float _renderDistance = 300f;
  private string _colliderTag = string.Empty;
  [Range(0.0f, 3f)]
  public float RenderScale = 1f;
  private bool _isOn = true;

  private bool IsOn
  {
    get { return this._isOn; }
    set
    {
      this._isOn = value;
if (this._laserRay != null)
        this._laserRay.gameObject.SetActive(this._isOn);

      if (this._laserFlare != null)
        this._laserFlare.gameObject.SetActive(this._isOn);

      // Without a dot instance the setter stops here, so no click plays.
      if (this._laserPointUse == null)
        return;
      if (this._laserPointUse.GetComponent<Renderer>() != null)
        this._laserPointUse.GetComponent<Renderer>().enabled = this._isOn;
      if (!(this._checkOnSound != null) || !(this._checkOffSound != null))
        return;
      PW_AudioSys.instance.Play(this.IsOn ? this._checkOnSound : this._checkOffSound, Camera.main.transform, 1f, Random.Range(0.9f, 1.1f), true);
    }
  }

  public override void OptimizeGadget()
  {
    base.OptimizeGadget();
    IsOn = false;
  }

  private void OnEnable()
  {
    if (this._laserPointUse == null && _laserPoint != null)
    {
      // Spawned unparented at this transform and hidden until a raycast hits.
      _laserPointUse = Instantiate(_laserPoint, transform.position, transform.rotation) as GameObject;
      if (_laserPointUse != null)
        _laserPointUse.GetComponent<Renderer>().enabled = false;
    }
    if(this._invoked)
      return;
    this._invoked = true;
  }

  private void DestroyLaserPoint()
  {
    if (this._laserPointUse == null)
      return;
    Destroy(this._laserPointUse.gameObject);
    this._laserPointUse = null;
  }

  private void OnDisable()
  {
    this.DestroyLaserPoint();
    if(!this._invoked)
      return;
    this._invoked = false;
    this.CancelInvoke("UpdateShootray");
  }

  private void OnDestroy()
  {
    this.DestroyLaserPoint();
  }

  private void Update()
  {
    this.UpdateShootray();
    if (Application.platform != RuntimePlatform.WindowsEditor || !Input.GetKeyDown(KeyCode.T))
      return;
    this.IsOn = !this.IsOn;
  }

  private void UpdateShootray()
  {
    RaycastHit hitInfo;
    Vector3 direction = transform.TransformDirection(Vector3.forward);
    if (!IsOn)
      return;
    bool hasHit = Physics.Raycast(
        transform.position, 
            direction, 
            out hitInfo, 
            _renderDistance, 
            LayerMask);

    if (this._laserPointUse == null)
      return;
    // The dot renders only on frames where the ray hits within _renderDistance.
    this._laserPointUse.GetComponent<Renderer>().enabled = hasHit;
    if(!hasHit)
      return;
    Collider collider = hitInfo.collider;
    // The tag is read only when the hit collider changes, so it is cached across frames on the
    // same object.
    if(collider != this._currentHitCollider)
    {
      this._currentHitCollider = collider;
      this._colliderTag = this._currentHitCollider.tag;
    }

    float distance = hitInfo.distance;
    if(this._laserPointUse == null)
      return;
    // The dot is hidden on surfaces tagged Grass or "Ignore Raycast", when rendering is blocked,
    // or when the laser is switched off.
    this._laserPointUse.gameObject.SetActive(!(distance >= this._renderDistance) && !(this._colliderTag == "Grass") && !(this._colliderTag == "Ignore Raycast") && (!this._blockedRender && this.IsOn));
    this.UpdateLaserPointOrientation(hitInfo);
    this.UpdateScale(distance);
  }

  private void UpdateLaserPointOrientation(RaycastHit hit)
  {
    this._laserPointUse.transform.position = hit.point;
    this._laserPointUse.transform.rotation = Quaternion.LookRotation(hit.normal);
    // A random spin about the normal is added only when the hit object's world scale is exactly
    // one. The 0.02 push along the normal keeps the dot off the surface.
    if(hit.transform.lossyScale == Vector3.one)
      this._laserPointUse.transform.Rotate(Vector3.forward, (float) Random.Range(0, 360));
    this._laserPointUse.transform.position += this._laserPointUse.transform.forward * 0.02f;
  }

  private void UpdateScale(float distance)
  {
    // Scale grows by 0.05 per unit of distance, caps at 1 from 20 units on, and is then multiplied
    // by RenderScale; at 10 units with RenderScale 1 it is 0.5.
    float scale = Mathf.Clamp(distance * 0.05f, 0.0f, 1f) * this.RenderScale;
    this._laserPointUse.transform.localScale = new Vector3(scale, scale, scale);
  }
}
