/*
 * A tutorial step that is finished once the profile owns the named weapon. While it runs, the
 * weapon shop list's buttons are made non-interactive except on the row whose weapon template name
 * matches. This blocking is reapplied after each model DataUpdated event, once the list has more
 * than one child. Dispose makes active rows interactive again and unsubscribes.
 */
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.MainMenu.Tutorial
{
	public class StepBuyWeapon : AbstractTutorialStep, MenuTutorialStep
	{
		private string _targetWeaponName;
		private MainMenuUiWeaponShopBehaviour _shopBehaviour;
		private Transform _weaponList;
		private WeaponTemplate _template;
		private bool _listNotBlocked = true;

		public StepBuyWeapon(string weaponName, Model model, TutorialStepData windowSet, Prompt prompt, int stepMarker) 
			: base(model, windowSet, prompt, stepMarker)
		{
			_targetWeaponName = weaponName;
			GameObject ui = Data.UiToEnable;
			_shopBehaviour = ui.GetComponent<MainMenuUiWeaponShopBehaviour>();
			// Requires the shop UI to have a "ScrollView" child holding a "Content" child.
			_weaponList = ui.transform.FindChild("ScrollView").FindChild("Content");

			// Subscribed at construction and removed only in Dispose.
			model.DataUpdated += OnDataUpdate;
		}

		public bool IsDone
		{
			get
			{
				// _template is set in Init, so IsDone is valid only after Init has run.
				bool isBought =  Model.Profile.HaveWeapon(_template.Id);
				return isBought;
			}
		}

		public override void Init()
		{
			base.Init();

			_template = Model.StaticGameData.GetWeapon(_targetWeaponName);
		}

		void OnDataUpdate()
		{
			_listNotBlocked = true;
		}

		public override void Update()
		{
			base.Update();

			// More than one child is taken as a populated list. The flag limits blocking to once
			// per data update.
			if (_listNotBlocked && _weaponList.childCount > 1)
			{
				BlockChildren();
				_listNotBlocked = false;
			}
		}

		private void BlockChildren()
		{
			foreach(Transform child in _weaponList)
			{
				Button button = child.GetComponentInChildren<Button>();
				MainMenuUiWeaponShopScrollItem scrollItem = child.GetComponent<MainMenuUiWeaponShopScrollItem>();
				bool isActive = child.gameObject.GetActive();

				// Inactive rows are skipped and keep their current button state.
				if (isActive)
				{
					button.interactable = scrollItem.Item.GetWeaponTemplate().Name == _targetWeaponName;
				}
			}
		}

		public override void Dispose()
		{
			base.Dispose();

			foreach(Transform child in _weaponList)
			{
				Button button = child.GetComponentInChildren<Button>();
				bool isActive = child.gameObject.GetActive();

				if (isActive)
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
