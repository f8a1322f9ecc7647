/*
 * Night-vision post effect. Awake builds a material from the shader and the slider values,
 * instantiates a hidden final camera that shows this material on a quad, and creates a
 * screen-sized render texture as the material's input. While the component is enabled, the general
 * and weapon cameras render into that texture, the final camera shows it through the effect, and
 * the global _warmHighlight is raised; disabling reverses all three. Update moves a global noise
 * offset every frame.
 */
using CaltaTix.Legion;
using UnityEngine;


	public class NightVisionPostEffect : MonoBehaviour
	{
		public Color _color;
		public Texture2D _noise;
		[Range(0f, 1f)]
		public float _warmLightUp = 0.8f;
		[Range(1f, 10f)]
		public float _contrast = 2.0f;
		[Range(0f, 0.5f)]
		public float _noiseStrength = 0.1f;
		[Range(0f, 1f)]
		public float _base = 0.1f;
		[Range(0f, 1f)]
		public float _bwValue = 0.1f;

		//Serialized
		public Shader _nightVisShader;
		public GameObject _finalCameraPrefab;
		public Camera _generalCamera;

		private Material _material;
		private RenderTexture _screenTarget;
		private Camera _weaponCamera;
		private PostprocessCamera _finalCamera;


		void Awake()
		{
			_weaponCamera = GetComponent<Camera>();
			// The slider values are copied to the material only here, so later edits do not reach
			// it; the exception is _warmLightUp, which OnEnable reads.
			_material = new Material(_nightVisShader);
			_material.SetTexture("_Noise", _noise);
			_material.SetFloat("_noiseStrength", _noiseStrength);
			_material.SetFloat("_base", _base);
			_material.SetFloat("_bwValue", _bwValue);
			_material.SetFloat("_contrast", _contrast);
			_material.SetColor("_EffectColor", _color);

			GameObject go = Instantiate<GameObject>(_finalCameraPrefab);
			_finalCamera = go.GetComponent<PostprocessCamera>();
			go.SetActive(false);

			//Create texture

			_screenTarget = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
			_material.SetTexture("_MainTex", _screenTarget);
			_finalCamera.SetTarget(_material);
			Shader.SetGlobalFloat("_warmHighlight", 0f);

		}


		void OnEnable()
		{
			_finalCamera.gameObject.SetActive(true);
			_generalCamera.targetTexture = _screenTarget;
			_weaponCamera.targetTexture = _screenTarget;
			Shader.SetGlobalFloat("_warmHighlight", _warmLightUp);
		}

		void OnDisable()
		{
			_finalCamera.gameObject.SetActive(false);
			_generalCamera.targetTexture = null;
			_weaponCamera.targetTexture = null;
			Shader.SetGlobalFloat("_warmHighlight", 0f);
		}

		// Update is called once per frame
		void Update()
		{
			// Perlin noise sampled at fast-moving, swapped coordinates gives an offset that jumps
			// around from frame to frame, with values roughly in the range 0 to 1.
			float time = Time.time * 239f;
			float time2 = Time.time * 123f;
			float x = Mathf.PerlinNoise(time, time2);
			float y = Mathf.PerlinNoise(time2, time);

			Vector2 noiseOffset = new Vector2(x, y);
			Shader.SetGlobalVector("_noiseOffset", noiseOffset);
		}
	}
