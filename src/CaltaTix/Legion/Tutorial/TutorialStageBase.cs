/*
 * Shared base for tutorial stages. On Awake it finds the scene's tutorial UI, input handler and
 * target manager, and selects this stage's UI. On enable it shows that UI or hides the current
 * one, and applies the stage's control settings. Derived stages call NextStage when their goal is
 * met. That records _step as the progress marker, fires OnStageCompleted, tells the root
 * TutorialBehaviour to load the next stage, and destroys this stage.
 */
namespace CaltaTix.Legion.Tutorial
{
    using CaltaTix.Legion.Tutorial.UI;

    using UnityEngine;
    using UI;
    public class TutorialStageBase : LegionBehaviour
    {
        [SerializeField]
        private int _step;
        [SerializeField]
        private ControlSettings _controlSettings;

        [SerializeField]
        protected TutorialUI.UITutorialType ShowInterface;

        [SerializeField]
        protected UnityEngine.Events.UnityEvent OnStageCompleted;

        protected TutorialUI TutorialUI;

        protected TutorialUIBase StageUI;

        protected MSPFps MSPFps;

        protected InputHandler InputHandler;

        protected TargetibleManager TargetibleManager;

        private void Awake()
        {
            TutorialUI = FindObjectOfType<TutorialUI>();
            InputHandler = FindObjectOfType<InputHandler>();
            TargetibleManager = FindObjectOfType<TargetibleManager>();
            StageUI = TutorialUI.GetUI(ShowInterface);
            // MSPFps stays null for one second after Awake and is filled by name through Invoke.
            Invoke("GetPlayer", 1f);
        }

        private void GetPlayer()
        {
            MSPFps = FindObjectOfType<MSPFps>();
        }

        /// <summary>
        /// Unity runs Awake before OnEnable on activation, so TutorialUI and InputHandler are
        /// already assigned here.
        /// </summary>
        private void OnEnable()
        {
            if (ShowInterface != TutorialUI.UITutorialType.None)
            {
                TutorialUI.SetStageState(ShowInterface, true);
            }
            else
            {
                TutorialUI.SetStageState(TutorialUI.CurrentType, false);
            }

            InputHandler.ControlSettings = _controlSettings;
        }

        protected void NextStage()
        {
            CoreModel.SetProgressMarker(_step);
            OnStageCompleted.Invoke();
            // SendMessage requires a receiver, so the root object must have an OnStageEnd method.
            transform.root.SendMessage("OnStageEnd");
            Destroy(gameObject);
        }
    }
}
