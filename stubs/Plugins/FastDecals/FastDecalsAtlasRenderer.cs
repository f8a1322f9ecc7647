// Stand-in for FastDecals: the atlas decal renderer; drawing a decal draws nothing.
using UnityEngine;

public class FastDecalsAtlasRenderer : MonoBehaviour
{
    public void DrawDecal(Vector3 position, float size, int atlasIndex, Vector3 normal)
    {
    }
}
