/*
 * Coordinates the menu's customization characters. In the main menu it waits until CoreModel data
 * has loaded, then gives each character a kit and the profile helmet: a single character gets the
 * current kit selection, while several characters get kits 0, 1, 2 and so on by list position.
 * SetKitCustomization shows only the character that matches a kit, moves the menu camera to that
 * character's pivot and aims the camera at its look target.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CaltaTix.Legion;
using UnityEngine;

public class ThirdPersonEquipmentsBehaviour : LegionBehaviour
{
	public List<ThirdPersonCustomizationBehaviour> ThirdPersonList;

	private MainMenuCamera _mainMenuCamera;
	private bool _useSingleCharacter;

	private int _currentKitSelection;
	
	private void Start()
	{
		_mainMenuCamera = FindObjectOfType<MainMenuCamera>();
		// Decides whether kits go to one model or are spread across the list.
		_useSingleCharacter = ThirdPersonList.Count == 1;
		if (!Utilities.IsMainMenu())
		{
			return;
		}
		StartCoroutine(WaitingCharacterEquipment());
	}

	private IEnumerator WaitingCharacterEquipment()
	{
		while (CoreModel == null || CoreModel.StaticGameData == null || !CoreModel.IsDataLoadComplete)
		{
			yield return null;
		}
		UpdateCharactersEquipment();
	}

	private void UpdateCharactersEquipment()
	{
		if (!CoreModel.IsDataLoadComplete) return;
		if (_useSingleCharacter)
		{
			var thirdPersonBehaviour = ThirdPersonList.First();
			thirdPersonBehaviour.SetKit(_currentKitSelection);
			thirdPersonBehaviour.SetHelmet(CoreModel.Profile.HelmetId);
		}
		else
		{
			for (var i = 0; i < ThirdPersonList.Count; i++)
			{
				// Here Kit equals the list index, which SetKitCustomization uses to find a
				// character by Kit.
				ThirdPersonList[i].SetKit(i);
				ThirdPersonList[i].SetHelmet(CoreModel.Profile.HelmetId);
			}
		}
	}

	private void StateCharacters(bool state)
	{
		foreach (var thirdPersonCustomizationBehaviour in ThirdPersonList)
		{
			if (thirdPersonCustomizationBehaviour != null)
			{
				// Activating a character runs its OnEnable, which applies its stored kit again.
				thirdPersonCustomizationBehaviour.gameObject.SetActive(state);
			}
		}
	}

	public void Reset()
	{
		StateCharacters(true);
		UpdateCharactersEquipment();
	}

	public void ShowCharacter(ThirdPersonCustomizationBehaviour charaterCustomizationBehaviour)
	{
		StateCharacters(false);
		foreach (var thirdPersonCustomizationBehaviour in ThirdPersonList)
		{
			if (thirdPersonCustomizationBehaviour != charaterCustomizationBehaviour)
			{
				continue;
			}
			thirdPersonCustomizationBehaviour.gameObject.SetActive(true);
			break;
		}
	}

	public void SetKitCustomization(int kit)
	{
		_currentKitSelection = kit;
		ThirdPersonCustomizationBehaviour customizationBehaviour;
		if (_useSingleCharacter)
		{
			customizationBehaviour = ThirdPersonList.First();
		}
		else
		{
			// A kit with no matching character falls back to the last one: kit 5 with three
			// characters shows the third.
			customizationBehaviour = ThirdPersonList.FirstOrDefault(thirdPersonCustomizationBehaviour => thirdPersonCustomizationBehaviour.Kit == kit) ?? ThirdPersonList.LastOrDefault();
		}
		
		var selectedCharacter = customizationBehaviour;
		if (selectedCharacter == null)
		{
			Debug.LogError("No character for customization");
			return;
		}
		ShowCharacter(selectedCharacter);
		// The camera animator is switched off before the camera is placed by hand.
		_mainMenuCamera.StateAnimator(false);
		var cameraPivot = selectedCharacter.CameraPivot;
		_mainMenuCamera.transform.position = cameraPivot.position;
		_mainMenuCamera.transform.LookAt(selectedCharacter._cameraLook);
		if (_useSingleCharacter)
		{
			// In single mode, Reset reactivates the character and applies _currentKitSelection and
			// the helmet again.
			Reset();
		}
	}
}
