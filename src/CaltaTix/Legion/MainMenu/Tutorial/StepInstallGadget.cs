/*
 * Tutorial step that limits the weapon customization list to one gadget. Active rows whose gadget
 * Id differs from the target template's Id have their buttons disabled, and the pointer is aimed
 * at the matching row. Init resolves the weapon Id and the gadget template by name from the static
 * game data. BlockChildren and IsDone both dereference that template, so Init has to run before
 * Update reaches the list or IsDone is read. The step is done once the profile's copy of the
 * weapon lists the gadget Id, and Dispose re-enables the active buttons and drops the model
 * subscription.
 */
using System;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.MainMenu.Tutorial
{

    public class StepInstallGadget : AbstractTutorialStep, MenuTutorialStep
    {
        private string _targetGadgetName;
        private string _targetWeaponName;

        private Transform _list;
        private GadgetTemplate _gadgetTemplate;
        private GameObject _targetGadgetUi;
        private int _weaponId;
        /// <summary>
        /// Starts true and is set again on every model data update, so a refreshed list is blocked
        /// anew on the next Update.
        /// </summary>
        private bool _listNotBlocked = true;

        public StepInstallGadget(string weaponName, string gadgetName, Model model, TutorialStepData windowSet, Prompt prompt, int stepMarker)
            : base(model, windowSet, prompt, stepMarker)
        {
            _targetGadgetName = gadgetName;
            _targetWeaponName = weaponName;
            var ui = Data.UiToEnable;
            _list = ui.transform.FindChild("ScrollView").FindChild("Content");
            model.DataUpdated += OnDataUpdate;

        }

        void OnDataUpdate()
        {
            _listNotBlocked = true;
        }

        public override void Init()
        {
            base.Init();
            _weaponId = Model.StaticGameData.GetWeapon(_targetWeaponName).Id;
            _gadgetTemplate = Model.StaticGameData.GetGadget(_targetGadgetName);
        }

        public bool IsDone
        {
            // Looks up the weapon in the player's profile by the Id resolved in Init, not by name.
            get { return Model.Profile.GetWeapon(_weaponId).Gatgets.Contains(_gadgetTemplate.Id); }
        }

        public override void Update()
        {
            base.Update();

            if (_listNotBlocked)
            {
                // Waits until the content has more than one child. Until then the flag stays set
                // and the check repeats each frame.
                if (_list.childCount > 1)
                {
                    BlockChildren();
                    _listNotBlocked = false;

                }
                
            }
            
        }

        void BlockChildren()
        {
            foreach (Transform child in _list)
            {
                var button = child.GetComponentInChildren<Button>();
                var gadgetItem = child.GetComponent<MainMenuUiWeaponCustomizationScrollViewItem>();
                if (child.gameObject.GetActive())
                {
                    bool isTarget = gadgetItem.Gadget.Id == _gadgetTemplate.Id;
                    button.interactable = isTarget;

                    if (isTarget)
                    {
                        _targetGadgetUi = child.gameObject;
                        CreatePointers();
                    }
                }
            }
        }

        protected override GameObject[] GetUiToPoint()
        {
            if (_targetGadgetUi == null)
            {
                return EMPTY_GAMEOBJECT_ARRAY;
            }
            return new[] { _targetGadgetUi };
        }

        public override void Dispose()
        {
            base.Dispose();
            foreach (Transform child in _list)
            {
                var button = child.GetComponentInChildren<Button>();
                if (child.gameObject.GetActive())
                {
                    button.interactable = true;
                }
            }
            Model.DataUpdated -= OnDataUpdate;
        }

        string MenuTutorialStep.PromptText
        {
            get { return PromptText; }
        }

        PromptPosition MenuTutorialStep.PromptPosition
        {
            get { return PromptPosition; }
        }
    }
}
