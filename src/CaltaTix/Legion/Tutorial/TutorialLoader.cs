/*
 * Sends a player with no tutorial progress into the Tutorial scene. Start waits each frame until
 * CoreModel and its Profile exist, then loads the scene when TutorialStep is below 1.
 */
using System.Collections;

namespace CaltaTix.Legion.Tutorial
{
    using UnityEngine;

    public class TutorialLoader : LegionBehaviour
    {
        public static bool TutorialCompleted { get; set; }

        private IEnumerator Start()
        {
            while (CoreModel == null || CoreModel.Profile == null)
            {
                yield return null;
            }

            if (CoreModel.Profile.TutorialStep < 1)
            {
                LoadTutorial();
            }
        }

        /// <summary>
        /// Also exposed in the inspector's context menu, so it can be run by hand in the editor.
        /// </summary>
        [ContextMenu("Load Tutorial")]
        public void LoadTutorial()
        {
            Application.LoadLevel("Tutorial");
        }
    }
}
