/*
 * Polls the game settings every frame and sets the attached camera's rendering path to the player
 * settings or to vertex-lit, based on UseFogAndForwardRender, but only in frames where the
 * graphics quality level has changed.
 */
using UnityEngine;
using CaltaTix.Legion;

namespace CaltaTix.Legion.Effects
{
    [RequireComponent(typeof(Camera))]
    public class OptimizeRenderPath : LegionBehaviour
    {
        private Camera _camera;
        /// <summary>
        /// Starts at -1 so that the first Update finds a difference and applies a path, provided no
        /// quality level equals -1.
        /// </summary>
        private GraphicsQualityLevel _lastKnownQualityLevel = (GraphicsQualityLevel)(-1);

        void Awake()
        {
            _camera = GetComponent<Camera>();
        }
    
        // Update is called once per frame
        void Update()
        {
            Settings settings = CoreModel.GameSettings;
            GraphicsQualityLevel quality = settings.GraphicsLevel;

            if (quality != _lastKnownQualityLevel)
            {
                _lastKnownQualityLevel = quality;
                _camera.renderingPath = settings.UseFogAndForwardRender ? RenderingPath.UsePlayerSettings : RenderingPath.VertexLit;
            }
        }
    }
}
