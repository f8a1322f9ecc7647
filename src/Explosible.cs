/*
 * Base for thrown explosives. After DetonateTime seconds, if positive, it detonates. Online, only
 * the network owner applies damage and removes the object across the network; offline, it damages
 * tutorial targets and destroys itself locally. Damage falls off with distance beyond a
 * full-damage core, and for players it also needs a line-of-sight raycast. Nearby C4 charges are
 * detonated by RPC to their owners, and destructibles take the computed damage. Owners stream
 * their local pose, and other clients interpolate toward each received sample in Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using CaltaTix.Legion.Tutorial;
using UnityEngine;

public abstract class Explosible : LegionBehaviour
{
  public LayerMask _checkCollidersLayerMask;
  protected WeaponTemplate GrenadeTemplate;
  protected PhotonView PhotonView;
  protected Rigidbody Rigidbody;

  public bool _isDirtness = true;
  public bool _isDestructible = true;
  public GameObject ExplosionSfx;
  public float faloffRadius = 3f;
  public float blastPower = 70f;
  public float DetonateTime = 5f;
  public List<AudioClip> BounceSounds;
  public float nonlinearEffect = 1f;
  public float fullDamageRadius = 2f;
  public string _weaponName;
  private float _fraction = -1f;
  private Vector3 _onUpdatePos;
  private Vector3 _latestCorrectPos;
  private Quaternion _onUpdateRot;
  private Quaternion _latestCorrectRot;
  protected PW_AudioSys AudioSystem;

  protected virtual IEnumerator Start()
  {
    this.PhotonView = this.GetComponent<PhotonView>();
    AudioSystem = PW_AudioSys.instance;
    this.Rigidbody = this.GetComponent<Rigidbody>();
    this.GrenadeTemplate = this.CoreModel.StaticGameData.GetWeapon(this._weaponName);
    // Non-owners make the body kinematic so only the owner simulates physics.
    if (!this.PhotonView.isMine && PhotonNetwork.connectionStateDetailed > PeerState.JoinedLobby)
      this.Rigidbody.isKinematic = true;
    if (this.DetonateTime > 0f)
    {
      yield return new WaitForSeconds(this.DetonateTime);
      this.OnDetonate();
    }
  }

  /// <summary>
  /// Online non-owners do nothing here; their copy goes away when the owner's PhotonNetwork.Destroy
  /// reaches them.
  /// </summary>
  protected virtual void OnDetonate()
  {
    if (this.PhotonView.isMine)
    {
      this.DoDamage();
      PhotonNetwork.Destroy(this.gameObject);
    }
    if (PhotonNetwork.connectionStateDetailed <= PeerState.JoinedLobby)
    {
      this.DoDamageLocal();
      UnityEngine.Object.Destroy(this.gameObject);
    }
  }

  /// <summary>
  /// Runs on each client when the object is destroyed, spawning the pooled explosion effect at its
  /// last position; nothing spawns if the prefab has no pool.
  /// </summary>
  protected virtual void OnDestroy()
  {
    if (this.ExplosionSfx != null)
    {
      FastPool pool = FastPoolManager.GetPool(this.ExplosionSfx);
      if (pool == null)
        return;
      GameObject instance = pool.FastInstantiate(this.transform.position, Quaternion.identity);
      SfxPool component = instance.GetComponent<SfxPool>();
      if (component != null)
        component.PoolGameObject = instance;
    }
  }

  protected virtual void OnCollisionEnter(Collision collision)
  {
    // Bounce sounds need a relative speed above 3. Volume is speed / 4 clamped to 1, so 3.2 gives
    // 0.8 and 6 gives 1, before scaling by the effects volume.
    if (collision.relativeVelocity.magnitude > 3f && this.BounceSounds.Count > 0)
    {
      AudioClip clip = this.BounceSounds[UnityEngine.Random.Range(0, this.BounceSounds.Count)];
      AudioSource component = this.GetComponent<AudioSource>();
      float volume = Mathf.Clamp(collision.relativeVelocity.magnitude / 4f, 0.0f, 1f);
      if (component != null)
      {
        component.clip = clip;
        component.volume = volume * AudioSystem.GetEffectsVolume();
        component.Play();
      }
    }
  }

  private void DoDamage()
  {
    foreach (NetworkPlayer player in NetworkPlayer.PlayerList)
    {
      Transform playerBody = this.FindPlayerTransform(player);
      // Skips players with no active body, players out of range or behind cover, and allies of the
      // local player other than the local player. Because this runs on the owner, the thrower is
      // still hit by their own grenade.
      if (playerBody == null || this.NotInBlastRange(playerBody) || player.IsAllyOfLocalPlayer() && !player.NetworkView.isMine)
        continue;
      this.OnDamagePlayer(player, playerBody);
      // Screen dirt is applied only to the player whose view is local, which is the thrower on
      // this client.
      if (this._isDirtness)
      {
        PhotonView photonView = player.NetworkView;
        if (photonView.isMine && player._fps != null)
          player._fps.SetDirtness(10f);
      }
    }
    foreach (C4 c4 in C4.C4List)
    {
      if (c4 == this)
        continue;
      float damage = this.CalculateDamage(c4.transform);
      // The chain reaction uses distance alone, without the cover raycast. Any charge that would
      // take more than 0.1 damage is told to Detonate on its owner's client.
      if (damage > 0.1f)
        c4.PhotonView.RPC("Detonate", c4.PhotonView.owner);
    }
    if (!this._isDestructible)
      return;
    foreach (DestructibleBaseBehaviour destructibleBaseBehaviour in DestructibleBaseBehaviour.DestructibleList)
    {
      float damage = this.CalculateDamage(destructibleBaseBehaviour.transform);
      if (damage > 0.1f)
        destructibleBaseBehaviour.DamagEvent(damage);
    }
  }

  private void DoDamageLocal()
  {
    foreach (TutorialTarget tutorialTarget in TutorialTarget.TargetList)
    {
      float damage = this.CalculateDamage(tutorialTarget.transform);
      if (damage > 0.1f)
        (tutorialTarget).SendMessage("Damage", new object[2]
        {
          (tutorialTarget.transform.position - this.transform.position),
          ((int) damage)
        }, SendMessageOptions.DontRequireReceiver);
    }
  }

  private Transform FindPlayerTransform(NetworkPlayer player)
  {
    // The first active child is taken as the player's body; null means there is nothing to damage.
    foreach (Transform transform in player.transform)
    {
      if (transform.gameObject.GetActive())
        return transform;
    }
    return null;
  }

  private bool NotInBlastRange(Transform target)
  {
    if ((target.position - this.transform.position).magnitude > this.faloffRadius + this.fullDamageRadius)
      return true;
    Vector3 origin = this.transform.position;
    // Non-player targets are aimed one unit above their pivot. Hitting nothing counts as in range,
    // and hitting the target or one of its children counts as a clear line; any other hit blocks.
    Vector3 direction = target.position - origin + (target.tag.Equals("Player") ? Vector3.zero : Vector3.up);
    RaycastHit hitInfo = new RaycastHit();
    Physics.Raycast(origin, direction, out hitInfo, 1000f, this._checkCollidersLayerMask);
    Collider collider = hitInfo.collider;
    if (collider == null)
      return false;
    return !(collider.transform.IsChildOf(target) || collider == target);
  }

  protected float CalculateDamage(Transform target)
  {
    float magnitude = (target.position - this.transform.position).magnitude;
    // Template damage is truncated to a whole number before falloff.
    float damage = (int) this.GrenadeTemplate.Damage;
    if (magnitude <= this.fullDamageRadius)
      return damage;
    if (magnitude > this.fullDamageRadius + this.faloffRadius)
      return 0.0f;
    // Example with full radius 2, falloff 3 and damage 100: at distance 3.5 the factor is 1 -
    // 1.5/3 = 0.5. That gives 50 with nonlinearEffect 1, or 25 with 2; beyond distance 5 it is 0.
    return damage * (float) Math.Pow(1.0 - (magnitude - this.fullDamageRadius) / this.faloffRadius, this.nonlinearEffect);
  }

  protected abstract void OnDamagePlayer(NetworkPlayer player, Transform playerBody);

  public void OnPhotonSerializeView(
      PhotonStream stream,
      PhotonMessageInfo info)
  {
    if (stream.isWriting)
    {
      Vector3 localPosition = this.transform.localPosition;
      Quaternion localRotation = this.transform.localRotation;
      stream.Serialize(ref localPosition);
      stream.Serialize(ref localRotation);
    }
    else
    {
      Vector3 position = Vector3.zero;
      Quaternion rotation = Quaternion.identity;
      stream.Serialize(ref position);
      stream.Serialize(ref rotation);
      this._latestCorrectPos = position;
      this._onUpdatePos = this.transform.localPosition;
      this._latestCorrectRot = rotation;
      this._onUpdateRot = this.transform.localRotation;
      // Each received sample restarts interpolation from the current pose.
      this._fraction = 0.0f;
    }
  }

  public void Update()
  {
    if (this.PhotonView.isMine)
      return;
    // -1 means no sample has arrived yet.
    if (this._fraction < 0f)
      return;
    // At 9 per second the blend reaches the latest sample in about 0.11 s. Lerp clamps past 1, so
    // the object then holds there.
    this._fraction = this._fraction + Time.deltaTime * 9f;
    this.transform.localPosition = Vector3.Lerp(this._onUpdatePos, this._latestCorrectPos, this._fraction);
    this.transform.localRotation = Quaternion.Lerp(this._onUpdateRot, this._latestCorrectRot, this._fraction);
  }
}
