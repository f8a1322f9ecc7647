/*
 * On start, casts a ray straight down and, unless it first hits an object tagged Player or
 * EnemyPlayer, has the scene's decal atlas renderer draw a decal there.
 */
using UnityEngine;

public class SfxDecal : MonoBehaviour {

	private FastDecalsAtlasRenderer mAtlasRenderer;
	public int DecalIndex;

	public float SearchDitance = 5;
	public float Size = 1.5f;

	void Start () {
		mAtlasRenderer = FindObjectOfType<FastDecalsAtlasRenderer>();

		RaycastHit hitInfo;

		if (Physics.Raycast(transform.position, -Vector3.up*SearchDitance, out hitInfo))
        {
            switch (hitInfo.collider.gameObject.tag)
            {
                case "Player":
                    return;
                case "EnemyPlayer":
                    return;
            }

			if( mAtlasRenderer != null )
			{
				// Nudged along the surface normal so the decal sits just above the surface.
				mAtlasRenderer.DrawDecal(hitInfo.point + hitInfo.normal*0.005f, Size, DecalIndex, hitInfo.normal);        
			}
		}
	}


}
