// Stand-in for ProFlare: the flare batch, holding the camera the flares are drawn for.
using UnityEngine;

public class ProFlareBatch : MonoBehaviour
{
    public Camera GameCamera;
    public Transform GameCameraTrans;
}
