/*
 * Copies a given material's properties onto the quad renderer's material, and each frame scales
 * the quad to 10 × aspect by 10 so it matches the camera's shape.
 */
using UnityEngine;

namespace CaltaTix.Legion
{
	[ExecuteInEditMode]
	public class PostprocessCamera : MonoBehaviour
	{
		public MeshRenderer _quadRenderer;

		public void SetTarget(Material material)
		{
			_quadRenderer.materials[0] = material;
			_quadRenderer.material.CopyPropertiesFromMaterial(material);
		}

		// Update is called once per frame
		void Update()
		{
			Camera camera = GetComponent<Camera>();
			_quadRenderer.transform.localScale = new Vector2(10f * camera.aspect, 10f);
		}
	}
}
