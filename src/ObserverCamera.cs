/*
 * Wraps a spectating camera. StartObserve and StopObserve switch its Camera and AudioListener on
 * and off together through Enabled, and StartObserve also hands the Camera to the first
 * ProFlareInstance found in Start. While enabled with CameraDreif set, Update sways the camera
 * slowly around the pose captured in Start. Awake tags the object MainCamera and adds an
 * OptimizeRenderPath component.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Effects;
using UnityEngine;

[System.Serializable]
public class ObserverCamera : LegionBehaviour
{
	private bool _enabled = true;

    /// <summary>
    /// The setter needs both a Camera and an AudioListener on the same object. The getter reports
    /// only the last value set, which starts as true.
    /// </summary>
    protected bool Enabled
    {
        get { return _enabled; }
        set
        {
            _enabled = value;
            Camera.enabled = _enabled;
            AudioListener.enabled = _enabled;
        }
    }
    
    private Camera _camera;
    private Camera Camera
    {
        get { return _camera ?? (_camera = GetComponent<Camera>()); }
    }

    private AudioListener _audioListener;
    private AudioListener AudioListener
    {
        get { return _audioListener ?? (_audioListener = GetComponent<AudioListener>()); }
    }

	public ObserverCameraType ObserverType;

    public string AnimationTriggerName = "FlyAnimation";
    public bool CameraDreif = true;

    private Vector3 DefaultRotation;
    private Vector3 DefaultPosition;
    private ProFlareInstance ProFlareBatch;

    public void StartObserve()
    {
        Enabled = true;
        UpdateProFlares();
    }

    void UpdateProFlares()
    {
        if (ProFlareBatch != null)
            ProFlareBatch.AssignCamera(Camera);
    }

    public void StopObserve()
    {
        Enabled = false;
    }

    void Awake()
    {
        tag = "MainCamera";
        gameObject.AddComponent<OptimizeRenderPath>();
    }

    protected virtual void Start()
    {
        // This is the rest pose that the drift in Update oscillates around.
        DefaultPosition = transform.position;
        DefaultRotation = transform.rotation.eulerAngles;

        ProFlareBatch = FindObjectOfType<ProFlareInstance>();
    }

    protected virtual void Update()
    {
        if (!Enabled) return;
        if (!CameraDreif) return;

        // The offsets stay small: x within ±0.5, y within ±0.33, z within ±1. At Time.time 0 they
        // are 0, 1/3 and 0, which shifts the camera 1/3 unit along x and tilts its pitch by 1/3
        // degree.
        float xf = Mathf.Sin(Time.time / 3f) / 2f;
        float yf = Mathf.Cos(Time.time / 2f) / 3f;
        float zf = Mathf.Sin(Time.time / 4f);


        transform.position = new Vector3(DefaultPosition.x + yf, DefaultPosition.y + xf, DefaultPosition.z + zf);
        transform.rotation = Quaternion.Euler(DefaultRotation.x + yf, DefaultRotation.y + xf * 2, DefaultRotation.z + zf);
    }

    public string GetAnimationTriggerName()
    {
        return AnimationTriggerName;
    }
} 
