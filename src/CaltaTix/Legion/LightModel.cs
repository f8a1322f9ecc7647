using UnityEngine;

namespace CaltaTix.Legion
{
    /// <summary>
    /// Also runs in the editor, so scene view shading picks up the light direction.
    /// </summary>
    [ExecuteInEditMode]
    public class LightModel : MonoBehaviour {

        public Light _mainLight;

	    // Use this for initialization
	    void Start () {
            // The direction is negated to point towards the light. It is set once in Start, so
            // later changes to the light are not picked up.
            Vector4 lightDirection = -_mainLight.transform.forward;
            Shader.SetGlobalVector("_globalLightDirection", lightDirection);
            Shader.SetGlobalVector("_globalLightColor", _mainLight.color);
	    }
	
	    // Update is called once per frame
	    void Update () {

	    }
    }
}
