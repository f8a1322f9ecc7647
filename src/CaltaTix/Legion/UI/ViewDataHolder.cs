/*
 * MonoBehaviour that builds the shared ViewData on first request. Start takes the core Model from
 * a LegionCoreHolder on the same GameObject. ViewSettings then creates ViewData from the model's
 * static data and the weapon, currency and blank-texture assets set on this component, but only
 * once the model reports that its data load is complete.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CaltaTix.Legion.Dom;

namespace CaltaTix.Legion.UI
{
    public class ViewDataHolder : MonoBehaviour
    {
        public List <WeaponViewSettings> _weaponViews;
        public List <CurrencyView> _currencies;
        public Texture _blankTexture;
        
        private Model _model;
        private ViewData _viewSettings;

        /// <summary>
        /// True only after ViewSettings has built the ViewData at least once.
        /// </summary>
        public bool IsViewDataLoaded
        {
            get
            {
                return _viewSettings != null;
            }
        }

        public ViewData ViewSettings
        {
            get
            {
                if (_viewSettings == null)
                {
                    // Before the model finishes loading, this throws instead of caching, so later
                    // calls retry. It also needs Start to have set _model.
                    if (!_model.IsDataLoadComplete)
                    {
                        throw new InvalidOperationException("View settings not loaded yet");
                    }
                    _viewSettings = new ViewData(_model.StaticGameData, _weaponViews, _currencies, _blankTexture);
                }

                return _viewSettings;
            }
        }

        void Start()
        {
            _model = GetComponent<LegionCoreHolder>().CoreModel;
            if (_model == null)
            {
                throw new InvalidOperationException("Awake sequence is wrong. View data awaked before core.");
            }
        }
    }
}
