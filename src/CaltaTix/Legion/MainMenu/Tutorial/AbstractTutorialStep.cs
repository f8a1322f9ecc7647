/*
 * Runs the shared part of one main menu tutorial step. Init hides the configured windows,
 * recording each one's active state first, and disables the configured buttons. It then parents an
 * instance of the "TutorialPointer" resource prefab onto each target from GetUiToPoint. Update
 * forces those windows off every frame and shows the prompt only while the sync object is active
 * and the step has prompt text. Dispose writes the step marker to the model, destroys the pointers
 * and restores windows and buttons. Init must run before Dispose, because UnhideUi reads the array
 * that HideUi fills.
 */
using System;
using System.Collections.Generic;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

namespace CaltaTix.Legion.MainMenu.Tutorial
{
	public abstract class AbstractTutorialStep
	{
		protected static GameObject[] EMPTY_GAMEOBJECT_ARRAY = new GameObject[0];

		public TutorialStepData Data{get; private set;}

		protected Model Model{get; private set;}

		/// <summary>
		/// Indexed in parallel with Data.DisableWindows.
		/// </summary>
		bool[] _originalStatus;

		private Prompt _prompt;
		private int _stepMarker;

		private List<GameObject> _pointUiCircles;

		public AbstractTutorialStep(Model model, TutorialStepData windowSet, Prompt prompt, int stepMarker)
		{
			Model = model;
			Data = windowSet;
			_prompt = prompt;
			_pointUiCircles = new List<GameObject>();
			_stepMarker = stepMarker;
		}

		public virtual void Init()
		{
			HideUi();
			CreatePointers();
		}
			
		private void HideUi()
		{
			int n = Data.DisableWindows.Length;
			_originalStatus = new bool[n];

			for (int i = 0; i < n; i++)
			{
				GameObject go = Data.DisableWindows[i];
				// The original active state is recorded so that UnhideUi can restore it.
				_originalStatus[i] = go.activeSelf;
				go.SetActive(false);
			}

			for (int i = 0; i < Data.DisableButtons.Length; i++)
			{
				Data.DisableButtons[i].enabled = false;
			}
		}

		protected void CreatePointers()
		{
			GameObject[] targets = GetUiToPoint();
			GameObject prefabPointer = Resources.Load<GameObject>("TutorialPointer");

			for (int i = 0; i < targets.Length; i++)
			{
				GameObject pointer = UnityEngine.Object.Instantiate(prefabPointer);
				pointer.transform.SetParent(targets[i].transform, true);
				pointer.transform.localPosition = Vector3.zero;
				_pointUiCircles.Add(pointer);
			}
		}

		/// <summary>
		/// Subclasses may return several targets, and each target gets its own pointer instance.
		/// </summary>
		protected virtual GameObject[] GetUiToPoint()
		{
			return new GameObject[]{ Data.UiToPoint };
		}
			
		public virtual void Dispose()
		{
			Model.SetProgressMarker(_stepMarker);

			DestroyPointers();
			UnhideUi();
		}

		public virtual void Update()
		{
			// Any window reopened by other code during the step is switched off again on the next
			// frame.
			int n = Data.DisableWindows.Length;
			for (int i = 0; i < n; i++)
			{
				Data.DisableWindows[i].SetActive(false);
			}
			bool uiShowed = Data.UiSync.GetActive();
			_prompt.Activate(uiShowed && !string.IsNullOrEmpty(Data.PromptText));
		}
			
		private void UnhideUi()
		{
			int n = Data.DisableWindows.Length;

			for (int i = 0; i < n; i++)
			{
				GameObject go = Data.DisableWindows[i];
				go.SetActive(_originalStatus[i]);
			}

			// Buttons are always re-enabled, whatever their state was before Init.
			for (int i = 0; i < Data.DisableButtons.Length; i++)
			{
				Data.DisableButtons[i].enabled = true;
			}
		}

		void DestroyPointers()
		{
			for (int i = 0; i < _pointUiCircles.Count; i++)
			{
				GameObject.Destroy(_pointUiCircles[i]);
			}
			_pointUiCircles.Clear();
		}

		public string PromptText
		{
			get{ return Data.PromptText; }
		}

		public PromptPosition PromptPosition
		{
			get{ return Data.Position; }
		}
	}
}
