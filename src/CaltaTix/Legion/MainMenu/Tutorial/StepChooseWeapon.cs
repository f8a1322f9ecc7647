/*
 * Tutorial step that lets the player pick only one weapon from the shop list. Every active row
 * except the one whose weapon template Name matches the target has its button disabled, and the
 * pointer is aimed at that row. The constructor finds the shop behaviour and the list content
 * under Data.UiToEnable and subscribes to model data updates. Each update re-arms the blocking,
 * which Update applies once the list has filled. The step is done when the shop's selected item
 * has a template ModelName equal to the target, and Dispose re-enables the active buttons and
 * unsubscribes.
 */
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.MainMenu.Tutorial
{

    public class StepChooseWeapon : AbstractTutorialStep, MenuTutorialStep
    {
        private string _targetWeaponName;
        private MainMenuUiWeaponShopBehaviour _shopBehaviour;
        private Transform _weaponList;
        private GameObject _targetWeapon;
        /// <summary>
        /// True while the list still needs blocking. It is cleared after a pass and set again by
        /// OnDataUpdate, so rows rebuilt after a data change are blocked again.
        /// </summary>
        private bool _listNotBlocked = true;

        public StepChooseWeapon(string weaponName, Model model, TutorialStepData windowSet, Prompt prompt, int stepMarker) : base(model, windowSet, prompt, stepMarker)
        {
            _targetWeaponName = weaponName;
            var ui = Data.UiToEnable;
            _shopBehaviour = ui.GetComponent<MainMenuUiWeaponShopBehaviour>();
            _weaponList = ui.transform.FindChild("ScrollView").FindChild("Content");
            model.DataUpdated += OnDataUpdate;
        }

        public bool IsDone
        {
            get { return _shopBehaviour.GetSelectedItem().GetWeaponTemplate().ModelName == _targetWeaponName; }
        }

        void OnDataUpdate()
        {
            _listNotBlocked = true;
        }

        public override void Update()
        {
            base.Update();

            if (_listNotBlocked)
            {
                // With zero or one child the flag stays set and the check repeats on the next
                // Update.
                if (_weaponList.childCount > 1)
                {
                    BlockChildren();
                    _listNotBlocked = false;
                }
                
            }
        }

        void BlockChildren()
        {
            foreach (Transform child in _weaponList)
            {
                var button = child.GetComponentInChildren<Button>();
                var weaponItem = child.GetComponent<MainMenuUiWeaponShopScrollItem>();
                if (child.gameObject.GetActive())
                {
                    IItem item = weaponItem.Item;
                    WeaponTemplate glock = item.GetWeaponTemplate();
                    bool isTarget = glock.Name == _targetWeaponName;
                    button.interactable = isTarget;

                    if (isTarget)
                    {
                        _targetWeapon = child.gameObject;
                        CreatePointers();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the empty array until BlockChildren has found the target row, so no pointer
        /// targets anything before then.
        /// </summary>
        protected override GameObject[] GetUiToPoint()
        {
            if (_targetWeapon == null)
            {
                return EMPTY_GAMEOBJECT_ARRAY;
            }
            return new [] {_targetWeapon};
        }

        public override void Dispose()
        {
            base.Dispose();
            foreach (Transform child in _weaponList)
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
