/*
 * Drives the main menu tutorial from a coroutine. Once core data has loaded, it reads the saved
 * tutorial stage from the profile, and while that stage is below TutorialStepNumbers.OVER it
 * builds a queue of steps for the stage and advances them each frame. The next step is dequeued
 * when the current one reports IsDone. When the queue is empty and the last real step is done, the
 * stage is incremented, reported through Quark, and the next stage's queue is built. StubStep.STUB
 * marks "no current step". While the daily rewards UI is open, the tutorial is held and the
 * current step is reset.
 */
using System.Collections;
using System.Collections.Generic;
using CaltaTix.Legion.Dom;
using UnityEngine;

namespace CaltaTix.Legion.MainMenu.Tutorial
{
	public class MenuTutorial : LegionBehaviour
	{
		[SerializeField]
		private TutorialStepData[] _tutorialStepData;

		[SerializeField]
		private MainMenuUiState _mainMenuController;

		[SerializeField]
		private Prompt _prompt;

		private Queue<MenuTutorialStep> _tutorialSteps;
		/// <summary>
		/// The stub's IsDone is always true, so the first ProcessSteps call dequeues and starts the
		/// first real step.
		/// </summary>
		private MenuTutorialStep _currentTutorialStep = StubStep.STUB;
		private bool _isTutorialActive;
		private int _tutorialStep;
		private bool _holdTutorial;

		private void Start()
		{
			_tutorialSteps = new Queue<MenuTutorialStep>();
			StartCoroutine(TickTutorial());
		}

		private IEnumerator TickTutorial()
		{
			while (!CoreModel.IsDataLoadComplete)
			{
				yield return null;
			}

			_tutorialStep = CoreModel.Profile.TutorialStep;
			_isTutorialActive = IsTutorActive();
			MainMenuUiPlayerPanelBehaviour.DisableEscape = true;
			if (_isTutorialActive)
			{
				EnableNextTutorial();

				while (_isTutorialActive)
				{
					MainMenuUiPlayerPanelBehaviour.DisableEscape = true;
					ProcessSteps();
					_isTutorialActive = IsTutorActive();
					yield return null;
				}

				// Reached only when the tutorial was active at load, so a profile already at OVER
				// never sees the finish message.
				FinishAndDisable();
			}	
			MainMenuUiPlayerPanelBehaviour.DisableEscape = false;
		}

		void Update()
		{
			_holdTutorial = _mainMenuController.UiState == MainMenuUiState.UserInterfaceState.DialyRewards;
			// After a reset the current step is the stub, so later frames in the same held state
			// do not reset again.
			if (_holdTutorial && _currentTutorialStep != StubStep.STUB)
			{
				ResetTutorial();
			}
		}

		public void ResetTutorial()
		{
			// Disposing writes the step's marker, then the stage queue is rebuilt from its first
			// step. ProcessSteps returns early while held, so that first step starts only after
			// the hold ends.
			if (_isTutorialActive)
			{
				_currentTutorialStep.Dispose();
				_currentTutorialStep = StubStep.STUB;
				EnableNextTutorial();
			}
		}

		bool IsTutorActive()
		{
			return _tutorialStep < TutorialStepNumbers.OVER;
		}

		void EnableNextTutorial()
		{
			_tutorialSteps.Clear();

			// Steps take TutorialStepData by fixed index, so the serialized array needs at least
			// 14 entries (indices 0 to 13). The last argument is the marker each step writes to
			// the model when disposed.
			if (_tutorialStep == TutorialStepNumbers.INVENORY)
			{
				_tutorialSteps.Enqueue(new StepOpenUi(CoreModel, _tutorialStepData[0], _prompt, 10010));
				_tutorialSteps.Enqueue(new StepOpenUi(CoreModel, _tutorialStepData[1], _prompt, 10020));
				_tutorialSteps.Enqueue(new StepChooseWeapon("UZI", CoreModel, _tutorialStepData[2], _prompt, 10030));
				_tutorialSteps.Enqueue(new StepBuyWeapon("UZI", CoreModel, _tutorialStepData[3], _prompt, 10040));
				_tutorialSteps.Enqueue(new StepOpenUi(CoreModel, _tutorialStepData[4], _prompt, 10050));
				_tutorialSteps.Enqueue(new StepInstallGadget("UZI", "CCO", CoreModel, _tutorialStepData[5], _prompt, 10060));
				_tutorialSteps.Enqueue(new StepOpenUi(CoreModel, _tutorialStepData[6], _prompt, 10070));
				_tutorialSteps.Enqueue(new StepOpenUi(CoreModel, _tutorialStepData[7], _prompt, 10080));
				_tutorialSteps.Enqueue(new StepOpenUi(CoreModel, _tutorialStepData[8], _prompt, 10090));
			}
			else if (_tutorialStep == TutorialStepNumbers.GO_TO_BATTLE)
			{
				_tutorialSteps.Enqueue(new StepOpenUi(CoreModel, _tutorialStepData[9], _prompt, 10100));
			}
			else if (_tutorialStep == TutorialStepNumbers.CASE_AND_INAPPS)
			{
				_tutorialSteps.Enqueue(new StepOpenUi(CoreModel, _tutorialStepData[10], _prompt, 10110));
				_tutorialSteps.Enqueue(new StepOpenBasicChest(CoreModel, _tutorialStepData[11], _prompt, 10120));
				_tutorialSteps.Enqueue(new StepOpenUi(CoreModel, _tutorialStepData[12], _prompt, 10130));
				_tutorialSteps.Enqueue(new StepOpenUi(CoreModel, _tutorialStepData[13], _prompt, 10140));
			}
		}

		private void ProcessSteps()
		{
			if (_holdTutorial)
			{
				_prompt.Activate(false);
				return;
			}

			// The stub check keeps a freshly built or reset queue from counting as a finished
			// stage before any of its steps has run.
			if (_tutorialSteps.Count == 0 && _currentTutorialStep.IsDone && _currentTutorialStep != StubStep.STUB)
			{
				_currentTutorialStep.Dispose();
				_currentTutorialStep = StubStep.STUB;
				IncreaseTutorialStep();

				EnableNextTutorial();
			}

			// After a stage advance the current step is the stub, so the new stage's first step is
			// dequeued and started in the same frame.
			if (_currentTutorialStep.IsDone)
			{
				_currentTutorialStep.Dispose();
				_currentTutorialStep = StubStep.STUB;
				if (_tutorialSteps.Count > 0)
				{
					_currentTutorialStep = _tutorialSteps.Dequeue();
					_currentTutorialStep.Init();
					UpdatePrompt();
				}
			}

			_currentTutorialStep.Update();
		}

		void IncreaseTutorialStep()
		{
			_tutorialStep++;
			CoreModel.Quark.SendTutorial(_tutorialStep);
		}

		void UpdatePrompt()
		{
			_prompt.Activate(true);
			// The step's prompt text is used as a localization key under "Tutorial/".
			string promptText = I2.Loc.ScriptLocalization.Get("Tutorial/" + _currentTutorialStep.PromptText);
			_prompt.SetData(_currentTutorialStep.PromptPosition, promptText);
		}

		void FinishAndDisable()
		{
			Debug.Log("TUTOR FINISHED!");
			_prompt.Activate(false);
			gameObject.SetActive(false);

			var window = FindObjectOfType<MainMenuUiMessageBox>();
			window.ShowMessageBox(
				I2.Loc.ScriptLocalization.Get("Tutorial/TutorialFinishHeader"),
				I2.Loc.ScriptLocalization.Get("Tutorial/TutorialFinishDescription"),
				MainMenuUiMessageBoxType.Message);
		}
	}
}
