/*
 * Runs the tutorial scene. Awake spawns an inactive player and treats each child transform as one
 * stage. It disables all stages and activates the first. Start waits for the core data, then
 * activates and configures the player and input. Each stage reports its end through a message to
 * OnStageEnd, which loads the next stage and destroys the earlier ones. OnTutorialEnd records
 * completion and reports it to the achievement, server and analytics calls.
 */
using System.Collections;
using System.Linq;

namespace CaltaTix.Legion.Tutorial
{
    using UnityEngine;

    using CaltaTix.Legion.Tutorial.UI;

    public class TutorialBehaviour : LegionBehaviour
    {
        public GameObject PlayerPrefab;
        public Vector3 SpawnPosition = new Vector3(2.14f, 2.066f, -5f);
        public Vector3 SpawnRotation = new Vector3(0, 90, 0);
        /// <summary>
        /// One-based stage number; LoadStage converts it to a child index.
        /// </summary>
        private int _currentStageIndex = 1;

        private Transform[] _childs;

        private MSPFps _mspfps;
        private TutorialUI _tutorialUI;
        private InputHandler _inputHandler;

        private GameObject _player;

        private void Awake()
        {
            CreatePlayer();
            InitStages();
            DisableAllStages();
            LoadStage(_currentStageIndex);
        }

        private IEnumerator Start()
        {
            // Polls once per frame until the core data is loaded, so the player stays inactive and
            // input is unset until then.
            while (!CoreModel.IsDataLoadComplete) { yield return null; }

            _player.SetActive(true);

            _tutorialUI = FindObjectOfType<TutorialUI>();
            _inputHandler = FindObjectOfType<InputHandler>();

            _mspfps = _player.GetComponent<MSPFps>();

            // Only runs after the player is activated above, so MSPFps is set up on a live object.
            _mspfps.OnRespawnEvent();
            _mspfps.InfinityClips = true;
            _mspfps.InfinityGrenades = true;

            Destroy(_player.GetComponent<CrouchingController>());

            _inputHandler.EnableSticks(true);
            _inputHandler.EnableMedkitButton(false);
            _inputHandler.EnableCrouchingButton(false);
        }

        /// <summary>
        /// Has no caller in this class; it is reached by name through SendMessage from
        /// TutorialStageBase.NextStage on the root transform.
        /// </summary>
        private void OnStageEnd()
        {
            _currentStageIndex++;
            LoadStage(_currentStageIndex);
        }

        public void OnTutorialEnd()
        {
            // Static flag that the tutorial scene sets; TutorialLoader holds it across scene
            // loads.
            TutorialLoader.TutorialCompleted = true;
            _player.GetComponent<SimpleCrosshair>().enabled = false;
            _mspfps.enabled = false;
            _inputHandler.Reset();
            Social.ReportProgress("ACHIEVEMENT_ID_TUTORIAL", 100.0, null);
            CoreModel.Quark.SendTutorial(1);
            LegionAnalytics.LogPassTutorial();
        }

        void Update()
        {
            // Reapplied every frame, so auto-shoot stays on in the tutorial even if something else
            // turns it off.
            CoreModel.GameSettings.AutoShoot = true;
        }

        //Init all transforms
        private void InitStages()
        {
            // Captures direct children only, in hierarchy order, and that order defines the stage
            // order.
            _childs = transform.Cast<Transform>().ToArray();
        }

        private void DisableAllStages()
        {
            foreach (var stage in _childs)
            {
                stage.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Example: LoadStage(3) gives index 2, destroys children 0 and 1, and activates child 2.
        /// An index past the last child destroys every stage and activates nothing.
        /// </summary>
        private void LoadStage(int index)
        {
            index--;
            for (int i = 0; i < index; i++)
            {
                // Children that have already destroyed themselves through NextStage compare equal
                // to null under Unity's overloaded equality, so they are skipped.
                if (_childs[i] != null)
                {
                    Destroy(_childs[i].gameObject);
                }
            }

            if (index < _childs.Length && _childs[index] != null)
            {
                _childs[index].gameObject.SetActive(true);
            }

            //Последняя нода переносится в начало иерархии, что бы перекрывать остальные оверлеи, которые есть выше
            if (index == _childs.Length - 1)
            {
                _tutorialUI.transform.SetAsFirstSibling();
            }
        }

        private void CreatePlayer()
        {
            // Instantiates only the FPSCamera child of the prefab, not the whole prefab. The
            // prefab must contain a child with that name, or FindChild returns null.
            var playerFps = Instantiate(PlayerPrefab.transform.FindChild("FPSCamera").gameObject);
            _player = playerFps;
            _player.transform.position = SpawnPosition;
            _player.transform.rotation = Quaternion.Euler(SpawnRotation);
            // Kept inactive until Start sees the data load complete.
            _player.SetActive(false);
        }
    }
}
