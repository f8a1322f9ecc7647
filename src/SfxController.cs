using UnityEngine;

public class SfxController : MonoBehaviour
{

    public LensFlare flare;
    public SfxPool destroyScript;
    public float LightNearSpeed = 1;

    public Light light;
    private float lightBrightnessStep;
    private float lightBrightness;
    private float lightOriginalBrightness;
    [SerializeField]
    private float timeToLive;
    // Use this for initialization
    void Start()
    {
        if (light != null)
        {
            lightOriginalBrightness = light.intensity;
        }

        Setup();
    }

    void OnEnable()
    {
        Setup();
    }

    /// <summary>
    /// Reached from Start and from OnEnable, so pooled reuse picks up the lifetime again.
    /// </summary>
    private void Setup()
    {
        if (destroyScript != null)
        {
            timeToLive = destroyScript.TimeToLife;
        }
        lightBrightness = lightOriginalBrightness;
        if (lightBrightness > 0)
        {
            // Fade rate for the light, e.g. a life of 1 s and intensity 2 gives a step of 2 per
            // second.
            lightBrightnessStep = lightBrightness / timeToLive;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (light == null)
            return;

        // Intensity is not clamped here and can keep falling below zero.
        lightBrightness -= lightBrightnessStep * LightNearSpeed * Time.deltaTime;
        light.intensity = lightBrightness;

        if (flare != null)
        {
            // The flare brightness is clamped to 0..1 while the light fades.
            flare.brightness = Mathf.Clamp(lightBrightness, 0, 1);
        }
    }
}
