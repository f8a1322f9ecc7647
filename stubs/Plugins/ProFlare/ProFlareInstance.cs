// Stand-in for ProFlare: the scene's flare instance, handing a camera on to the flare batch.
using UnityEngine;

public class ProFlareInstance : MonoBehaviour
{
    public static ProFlareInstance Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void AssignCamera(Camera camera)
    {
        ProFlareBatch batch = FindObjectOfType<ProFlareBatch>();
        if (batch != null)
        {
            batch.GameCamera = camera;
            batch.GameCameraTrans = camera != null ? camera.transform : null;
        }
    }
}
