/*
 * A tutorial stage that ends when the weapon zoom changes to _zoomState, for example on zooming in
 * when _zoomState is true.
 */
namespace CaltaTix.Legion.Tutorial
{
    using UnityEngine;

    public class ZoomWeapon : TutorialStageBase
    {
        [SerializeField]
        private bool _zoomState;

        private void Start()
        {
            MSPFps.OnZoomChange += OnZoomChange;
        }
        private void OnZoomChange(bool state)
        {
            if (_zoomState == state)
            {
                NextStage();
            }
        }
        private void OnDestroy()
        {
            MSPFps.OnZoomChange -= OnZoomChange;
        }
    }
}
