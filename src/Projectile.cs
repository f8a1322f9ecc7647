/*
 * Base pooled projectile with a countdown lifetime: Awake saves the Inspector TimeToLive in
 * TimeToLiveMax, and Update subtracts frame time and detonates at zero with an empty hit. Detonate
 * returns the object to the FastPool found by PoolGameObject instead of destroying it.
 */
using CaltaTix.Legion;
using UnityEngine;

public class Projectile : LegionBehaviour
{
    [Range(0f, 500f)]
    public float Speed = 10f;

    [Range(0f, 20f)]
    public float TimeToLive = 5f;

    public GameObject Trail;

    public GameObject DetonateSfx;
    public GameObject DetonateSfxGround;
    public GameObject DetonateSfxWater;
    public GameObject DetonateSfxWood;
    public GameObject DetonateSfxBlood;

    protected Camera _camera;
    protected float TimeToLiveMax = 5f;

    [HideInInspector]
    public GameObject PoolGameObject;

    public virtual void Awake()
    {
        // The saved starting lifetime lets a reused pooled object restart its countdown.
        TimeToLiveMax = TimeToLive;
    }

    /// <summary>
    /// The main camera is cached only when trails are enabled and a Trail exists.
    /// </summary>
    public virtual void Start()
    {
        if (CoreModel.GameSettings.UseBulletTrails)
        {
            if (Trail == null)
            {
                return;
            }

            _camera = Camera.main;
        }
    }

    public virtual void Update()
    {
        UpdateDetonateTimer();
    }

    public void UpdateDetonateTimer()
    {
        TimeToLive -= Time.deltaTime;

        if (TimeToLive <= 0.0f)
        {
            Detonate(new RaycastHit());
        }
    }

    public virtual void Detonate(RaycastHit hit, bool useSfx = false, string hittag = "")
    {
        FastPool pool = FastPoolManager.GetPool(PoolGameObject);
        pool.FastDestroy(gameObject);
    }
}
