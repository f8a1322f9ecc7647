using System;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Synchronize a model lighting with lightmap in the current point
/// </summary>
public class ModelLmLight : MonoBehaviour
{
    //-----------------------------------------
    //    Perf
    //-----------------------------------------
    private static float CUBE_DIAGONAL = 1.732f;
    /// <summary>
    /// Only materials whose shader has this property are tinted; the rest are skipped when the
    /// render list is built.
    /// </summary>
    private static string LM_PROPERTY_NAME = "_lightmapColor";

    public LayerMask _lightMask = 1;

    /// <summary>
    /// Model should be drawn at least in this illumination level (min value = 0)
    /// </summary>
    public float _minColorLevel = 0.3f;

    /// <summary>
    /// Min span between current and new lightmap color. If LM colors has a span less than that them do nothing
    /// </summary>
    public float _colorChangeThreshold = 0.08f;
    
    /// <summary>
    /// How much the model has to move to recalculate the lightmap
    /// </summary>
    private float _probeStep = 0.8f;
    
    private Color _defaultColor = Color.grey;

    private Color _targetColor = Color.grey;
    private Color _oldColor = Color.grey;
    private float _lerpTime = 0.15f;
    private float _colorStretchFactor = 2.0f;

    
    //-----------------------------------------
    //    Runtime
    //-----------------------------------------
    private Transform _transform;
    /// <summary>
    /// Starts at the origin, so the first Update samples as soon as the model is more than
    /// _probeStep away from it.
    /// </summary>
    private Vector3 _lastValuablePosition;
    private Material[] _materials;
    private Color _currentColor;
    private float _lastTime;
    private bool _isColorChanging;

    void Awake()
    {
        _transform = transform;
        // Empty until UpdateRenderList runs, so SetColor does nothing before that call.
        _materials = new Material[0];
    }

    // Update is called once per frame
    void Update()
    {
        
        //Check for lighting
        Vector3 pos = _transform.transform.position;
        float diff = (pos - _lastValuablePosition).magnitude;
        // Sampling only after moving more than _probeStep avoids a raycast and texture read every
        // frame.
        if (diff > _probeStep)
        {
            UpdateLighting();
            _lastValuablePosition = pos;
        }

        //LerpColorChange
        if (_isColorChanging)
        {
            LerpColorChange();
        }
    }

    private void UpdateLighting()
    {
        Color newColor = GetLightmapColor();
        newColor.a = 1.0f;

        newColor = StretchColor(newColor);
        // RGB distance between the new and current colour; alpha is left out because it is always
        // forced to 1.
        Vector3 span = new Vector3(
                newColor.r - _currentColor.r,
                newColor.g - _currentColor.g,
                newColor.b - _currentColor.b);
        
        if (span.magnitude > _colorChangeThreshold)
        {
            BeginColorRenewal(newColor);
        }
    }

    /// <summary>
    /// Stretch the lightmap color (black small color span)
    /// </summary>
    /// <param name="original"></param>
    /// <returns></returns>
    private Color StretchColor(Color original)
    {
        // The diagonal cancels out, so k is simply 1 - _minColorLevel. With 0.3, black maps to 0.3
        // grey and white maps to 1.0.
        float maxV = CUBE_DIAGONAL * (1.0f - _minColorLevel);
        float k = maxV / CUBE_DIAGONAL;
        
        return Color.white * _minColorLevel + original * k;
    }

    private void BeginColorRenewal(Color color)
    {
        _lastTime = Time.time;
        // Starting from the displayed colour means a change that begins mid-fade continues from
        // where the colour is now.
        _oldColor = _currentColor;
        _targetColor = color;
        _isColorChanging = true;
    }
    private void LerpColorChange()
    {
        float maxTime = _lastTime + _lerpTime;

        //Begin change change color
        if (Time.time < maxTime)
        {
            float diff = maxTime - Time.time;
            // k falls from 1 to 0 over _lerpTime, so the arguments run from _oldColor to
            // _targetColor.
            float k = diff / _lerpTime;

            _currentColor = Color.Lerp(_targetColor, _oldColor, k);
            SetColor(_currentColor);
            return;
        }

        if (_isColorChanging)
        {
            //End color change
            _currentColor = _targetColor;
            SetColor(_currentColor);
            _isColorChanging = false;
        }

    }

    private void SetColor(Color color)
    {
        for (int i = 0; i < _materials.Length; i++)
        {
            if (_materials[i] == null) continue;
            _materials[i].SetColor(LM_PROPERTY_NAME, color);
        }
    }

    private Color GetLightmapColor()
    {
        RaycastHit hit = new RaycastHit();

        //Get first hit on "_lightMask" layers
        Ray ray = new Ray(_transform.position + Vector3.up, Vector3.down);
        // Starts one unit above the pivot and reaches 3 units down, so ground up to 2 units below
        // the model is found.
        Physics.Raycast(ray, out hit, 3.0f, _lightMask);

        if (hit.collider == null)
        {
            return _defaultColor;
        }

        //If collider is not MeshCollider or convex then return default color
        if (hit.collider.GetType() != typeof(MeshCollider) || ((MeshCollider)hit.collider).convex)
        {
            return _defaultColor;
        }

        //Find renderer
        Renderer renderer = hit.collider.GetComponent<MeshRenderer>();
        
        //If lightmap is disabled or no object found then return default color
        if (renderer == null || renderer.lightmapIndex > 0xFD || renderer.lightmapIndex < 0)
        {
            return _defaultColor;
        }

        //Get lightmap
        LightmapData lightmap = LightmapSettings.lightmaps[renderer.lightmapIndex];
        Texture2D tex = lightmap.lightmapFar;
        
        if (tex == null || IsInvalidLightmapFormat(tex.format))
        {
            Debug.LogWarning("Can not read lightmap. " + ((tex == null) ? "Lightmap is null" : "Invalid format = " + tex.format));
            return _defaultColor;
        }

        //Determine lightmap uv
        Vector2 uv = hit.lightmapCoord;
        
        //Sample lightmap pixel
        try
        {
            // Throws UnityException when the texture is not marked readable in its import
            // settings.
            Color result = tex.GetPixelBilinear(uv.x, uv.y);

            if (result.a < 1.0f)
            {
                Debug.LogWarning("Lightmap uses RGBM format that enables alpha channel. RGB24 is preferred."
                );
            }

            return result;
        }
        catch(UnityException)
        {
            Debug.LogWarning("Can not read lightmap. Chack read/write property in import settings.");
            return _defaultColor;
        }
    }

    private bool IsInvalidLightmapFormat(TextureFormat format)
    {
        switch(format)
        {
            case TextureFormat.Alpha8:
            case TextureFormat.RGB24:
            case TextureFormat.RGBA32:
            case TextureFormat.ARGB32:
            case TextureFormat.DXT1:
            case TextureFormat.DXT5:
            case TextureFormat.BGRA32:
                return false;
        }
        
        return true;
    }


    /// <summary>
    /// Build rendering list
    /// </summary>
    public void UpdateRenderList()
    {
        if (_transform == null)
        {
            _transform = transform;
        }

        Renderer[] renderers = _transform.GetComponentsInChildren<Renderer>(true);

        // The starting capacity is only a hint; the list grows past 50 if needed.
        List<Material> materials = new List<Material>(50);  //Alocate space for 50 renderers

        int len = renderers.Length;

        for (int i = 0; i < len; i++)
        {
            Renderer render = renderers[i];
            Type type = render.GetType();

            if (type == typeof(MeshRenderer) || type == typeof(SkinnedMeshRenderer))
            {
                // Reading .materials gives per-renderer instances, so tinting one model leaves
                // shared materials untouched.
                Material[] mats = render.materials;

                foreach(Material current in mats)
                {
                    if (current.HasProperty(LM_PROPERTY_NAME))
                    {
                        materials.Add(current);
                    }
                }
            }
        }

        _materials = materials.ToArray();

        // Applies a colour straight away rather than waiting for the model to move.
        UpdateLighting();

    }

}
