/*
 * Flies a pooled tracer forward at Speed and, when UseShootrayCollisionCheck is on, raycasts a
 * short way ahead each frame against CollisionLayers. A hit records its point and detonates with
 * the collider's tag; Detonate picks an impact effect by tag, spawns it from that effect's pool,
 * then lets the base class return the tracer. A fly-by sound plays once when the tracer comes
 * close to the camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectileTracer : Projectile
{
    public bool UseShootrayCollisionCheck;

    public bool IsPlayerShooting;
    private bool isNearPlaying;

    public LayerMask CollisionLayers;

    public bool Optimize = true;
    public float OptimizeMaxDistance = 20f;

    private Vector3 _hitPosition = Vector3.zero;

    public bool NearSoundAllowed = true;

    protected float NeadDistance = 10f;
    public List<AudioClip> NearSoundList = new List<AudioClip>();
    public Vector2 NearSoundListPitch = new Vector2(1f, 1.5f);

    public override void Start()
    {
        base.Start();
        // Checking in Start catches a target already within reach before the first move.
        CheckCollisions();
    }

    /// <summary>
    /// Restores the full lifetime so a tracer reused from the pool counts down again.
    /// </summary>
    public void Reset()
    {
        TimeToLive = TimeToLiveMax;
    }

    public override void Update()
    {
        base.Update();
        transform.position += transform.forward * Speed * Time.deltaTime;
        CheckNearmless();
        CheckCollisions();
    }

    protected void CheckCollisions()
    {
        if (!UseShootrayCollisionCheck)
        {
            return;
        }

        RaycastHit hit;

        // The probe reaches Speed / 20 ahead, 0.5 units at Speed 10. Only a collider tagged
        // "Player" suppresses impact effects.
        if (!Physics.Raycast(new Ray(transform.position, transform.forward), out hit, Speed / 20, CollisionLayers.value))
        {
            return;
        }

        _hitPosition = hit.point;

        string hitTag = hit.collider.gameObject.tag;
        Detonate(hit, hitTag != "Player", hitTag);
    }

    protected void CheckNearmless()
    {
        if (!NearSoundAllowed)
        {
            return;
        }

        // isNearPlaying is only ever set, so each instance plays the sound at most once; _camera
        // is set only by Start or Detonate.
        if (NearSoundList.Count > 0 && !isNearPlaying && _camera != null)
        {
            if (Vector3.Distance(_camera.transform.position, transform.position) <= NeadDistance)
            {
                isNearPlaying = true;

                // Volume is 1 to 1.5 times the effects volume; pitch is scaled by timeScale, so
                // slow motion lowers it.
                PW_AudioSys.instance.Play(NearSoundList[Random.Range(0, NearSoundList.Count)], _camera.transform,
                    Random.Range(1f, 1.5f) * PW_AudioSys.instance.GetEffectsVolume(),
                    Random.Range(NearSoundListPitch.x, NearSoundListPitch.y) * Time.timeScale);
            }
        }
    }

    /// <summary>
    /// Effects need useSfx and a DetonateSfx; an impact farther than OptimizeMaxDistance from the
    /// camera spawns none when Optimize is on.
    /// </summary>
    public override void Detonate(RaycastHit hit, bool useSfx = false, string hittag = "")
    {
        if (useSfx && DetonateSfx != null)
        {
            _camera = Camera.main;
            if (Optimize && _camera != null && Vector3.Distance(_camera.transform.position, transform.position) > OptimizeMaxDistance)
            {
                return;
            }

            GameObject spawnedSfx = null;

            // EnemyPlayer spawns blood, LocalPlayer nothing, Wood, Water and Ground their own
            // effects, and any other tag the default effect.
            switch (hittag)
            {
                case "EnemyPlayer":
                    spawnedSfx = DetonateSfxBlood;
                    break;

                case "LocalPlayer":
                    break;

                case "Wood":
                    spawnedSfx = DetonateSfxWood;
                    break;

                case "Water":
                    spawnedSfx = DetonateSfxWater;
                    break;

                case "Ground":
                    spawnedSfx = DetonateSfxGround;
                    break;

                default:
                    spawnedSfx = DetonateSfx;
                    break;
            }

            if (spawnedSfx != null)
            {
                // Uses the point stored by the last raycast and faces the effect along the surface
                // normal.
                SpawnEffect(spawnedSfx, _hitPosition, Quaternion.LookRotation(hit.normal));
            }
        }

        base.Detonate(hit, false);
    }

    /// <summary>
    /// No pool registered for the effect prefab means nothing spawns; the spawned object's SfxPool
    /// is given the prefab as its PoolGameObject.
    /// </summary>
    public void SpawnEffect(GameObject spawnedSfx, Vector3 _hitPosition, Quaternion rotation)
    {
        FastPool pool = FastPoolManager.GetPool(spawnedSfx);
        if (pool == null)
        {
            return;
        }

        GameObject sfxParticle = pool.FastInstantiate(_hitPosition, rotation);
        SfxPool sfxPool = sfxParticle.GetComponent<SfxPool>();
        sfxPool.PoolGameObject = spawnedSfx;
    }
    
}
