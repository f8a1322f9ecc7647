/*
 * Sticky explosive built on Grenade. It starts with collisions against the IgnoreLayersCollision
 * layers switched off, then sticks to the first surface its short forward ray touches and beeps
 * every second. Each instance registers in a static list so other explosions can set it off. On
 * destruction it plays the base explosion effect or DefuseSfx, depending on _isDetonate, which
 * Defuse clears. Damage asks the owner to run Destroy, and Destroy defuses first, so a shot charge
 * shows the defuse effect rather than the explosion.
 */
using System.Collections;
using System.Collections.Generic;
using CaltaTix.Legion.Quark;
using UnityEngine;

public class C4 : Grenade
{
  /// <summary>
  /// Shared across all instances; Explosible.DoDamage walks it to detonate nearby charges.
  /// </summary>
  public static List<C4> C4List = new List<C4>();
  public LayerMask IgnoreLayerRaycast;
  public string[] IgnoreLayersCollision;
  public GameObject DefuseSfx;
  public AudioClip SignalSound;
  [System.NonSerialized]
  public GameObject Listener;
  private AudioSource _audioSource;
  private bool _isDetonate;
  private bool _isSnapped;

  private void Awake()
  {
    _isDetonate = true;
    IgnoreCollisions(true);
    _audioSource = GetComponent<AudioSource>();
    C4List.Add(this);
  }

  protected override IEnumerator Start()
  {
    TargetibleObject targetibleObject = GetComponent<TargetibleObject>();
    targetibleObject.IsAllowed = false;
    // Only once the room is ready, charges of allies and of the local player lose their
    // TargetibleObject entirely; other charges keep it, but with IsAllowed off.
    if (CoreModel.QuarkTournament.IsRoomReady)
    {
      QuarkRoomPlayer player = CoreModel.QuarkTournament.GetRoomPlayerByPhotonId(photonView.ownerId);
      if (player.IsAlly(CoreModel.LocalQuarkPlayer) || player.IsLocal())
        Destroy(targetibleObject);
    }
    StartCoroutine(base.Start());
    yield break;
  }

  protected override void OnDestroy()
  {
    if (_isDetonate)
    {
      base.OnDestroy();
    }
    else if (DefuseSfx != null)
    {
      FastPool pool = FastPoolManager.GetPool(DefuseSfx);
      if (pool == null)
        return;
      GameObject instance = pool.FastInstantiate(transform.position, transform.rotation);
      SfxPool component = instance.GetComponent<SfxPool>();
      component.PoolGameObject = instance;
    }
    if (Listener != null)
      Listener.SendMessage("OnC4Destroyed", this, SendMessageOptions.DontRequireReceiver);
    C4List.Remove(this);
  }

  protected override void OnCollisionEnter(Collision collision)
  {
    base.OnCollisionEnter(collision);
    IgnoreCollisions(false);
  }

  private void LateUpdate()
  {
    if (_isSnapped)
      return;
    // The probe is 0.1 units along forward and skips layers in IgnoreLayerRaycast. On a hit the
    // body turns kinematic and sits at the hit point with forward pointing into the surface,
    // keeping its own roll. It then starts beeping.
    Vector3 probe = transform.forward * 0.1f;
    Debug.DrawRay(transform.position, probe);
    RaycastHit hit;
    if (!Physics.Raycast(new Ray(transform.position, probe), out hit, probe.magnitude, ~(int) IgnoreLayerRaycast))
      return;
    Rigidbody.isKinematic = true;
    transform.position = hit.point;
    Quaternion facing = Quaternion.LookRotation(-hit.normal, Vector3.up);
    transform.rotation = Quaternion.Euler(facing.eulerAngles.x, facing.eulerAngles.y,
        transform.rotation.eulerAngles.z);
    IgnoreCollisions(false);
    _isSnapped = true;
    StartCoroutine(BeepRoutine());
  }

  private IEnumerator BeepRoutine()
  {
    while (true)
    {
      yield return new WaitForSeconds(1f);
      _audioSource.PlayOneShot(SignalSound);
    }
  }

  /// <summary>
  /// Physics.IgnoreLayerCollision changes the rule for whole layer pairs, so this affects every
  /// object on this charge's layer.
  /// </summary>
  private void IgnoreCollisions(bool state)
  {
    foreach (string name in IgnoreLayersCollision)
      Physics.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer(name), state);
  }

  [PunRPC]
  public void Detonate()
  {
    OnDetonate();
  }

  [PunRPC]
  public void Defuse()
  {
    // Clearing this makes OnDestroy spawn DefuseSfx instead of the explosion; the owner relays
    // Defuse so other clients show the same effect.
    _isDetonate = false;
    if (!PhotonView.isMine)
      return;
    PhotonView.RPC("Defuse", PhotonTargets.Others);
  }

  public void Damage(object[] parameters)
  {
    PhotonView.RPC("Destroy", PhotonView.owner);
  }

  [PunRPC]
  public void Destroy()
  {
    Defuse();
    PhotonNetwork.Destroy(gameObject);
  }
}
