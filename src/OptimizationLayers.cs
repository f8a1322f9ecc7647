/*
 * At start, sets per-layer cull distances on each enabled camera: named layers get their Distance,
 * unknown names are skipped, and other layers use DefaultDistance.
 */
using UnityEngine;

[System.Serializable]
public class LayerDistance
{
    public string LayerName;
    public float Distance;
}

public class OptimizationLayers : MonoBehaviour
{
    public LayerDistance[] Layers;
    public float DefaultDistance = 37;  
    
    void Start()
    {
        // One slot per Unity layer; a value of 0 would mean the far clip plane.
        float[] dist = new float[32];
        for (int i = 0; i < dist.Length; i++)
		{
			dist[i] = DefaultDistance;
        }
        foreach(LayerDistance ld in Layers)
        {
            var index = LayerMask.NameToLayer(ld.LayerName);
            if (index < 0)
                continue;
            dist[index] = ld.Distance;
        }
        foreach(Camera cam in Camera.allCameras)
        {
            cam.layerCullDistances = dist;
        }
    }
}
