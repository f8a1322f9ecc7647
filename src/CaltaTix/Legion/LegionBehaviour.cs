namespace CaltaTix.Legion
{
    using UnityEngine;
    using UI;

    /// <summary>
    /// Base of the game's components: a Photon behaviour (photonView) that reaches the Model held by
    /// the scene's LegionCoreHolder and the view data beside it. The holder is looked up once and
    /// cached for every component until DropReference.
    /// </summary>
    public class LegionBehaviour : Photon.MonoBehaviour
    {
        private static LegionCoreHolder _holder;

        private static ViewDataHolder _viewDataHolder;

        private static LegionCoreHolder Holder
        {
            get
            {
                if (_holder == null)
                {
                    // A new holder brings its own view data.
                    _holder = Object.FindObjectOfType<LegionCoreHolder>();
                    _viewDataHolder = null;
                }
                return _holder;
            }
        }

        /// <summary>
        /// The Model of the scene's LegionCoreHolder; null while there is none.
        /// </summary>
        protected Model CoreModel
        {
            get
            {
                LegionCoreHolder holder = Holder;
                return holder != null ? holder.CoreModel : null;
            }
        }

        /// <summary>
        /// The view data of the ViewDataHolder that sits beside the LegionCoreHolder.
        /// </summary>
        protected ViewData ViewSettings
        {
            get
            {
                LegionCoreHolder holder = Holder;
                if (_viewDataHolder == null && holder != null)
                {
                    _viewDataHolder = holder.GetComponent<ViewDataHolder>();
                }
                return _viewDataHolder != null ? _viewDataHolder.ViewSettings : null;
            }
        }

        protected bool IsCoreModelExists
        {
            get { return CoreModel != null; }
        }

        /// <summary>
        /// True once the view data can be built (the model's data load is complete).
        /// </summary>
        protected bool IsViewLoaded
        {
            get { return IsCoreModelExists && CoreModel.IsDataLoadComplete && ViewSettings != null; }
        }

        /// <summary>
        /// Forgets the cached holder, so that the next access finds the holder of the new scene.
        /// </summary>
        public static void DropReference()
        {
            _holder = null;
            _viewDataHolder = null;
        }
    }
}
