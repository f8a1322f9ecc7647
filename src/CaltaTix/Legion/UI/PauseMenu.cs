/*
 * Drives the in-battle pause panel: enabling it starts the background fade-in animation and shows
 * a random tip, disabling it clears the fade flag, and its button handlers either leave the match
 * or hand control back to the battle interface.
 */
using UnityEngine;
using CaltaTix.Legion.UI;
using UnityEngine.UI;

namespace CaltaTix.Legion.UI {
    public class PauseMenu : MonoBehaviour {
        public Animator BackgroundAnimator;

        public GameObject _settings;

        public Text _tipText;

        void OnEnable() {
            BackgroundAnimator.SetBool("FadeIn", true);
            UpdateTip();
        }

        private void UpdateTip() {
            // Stays empty when no AdviceBehaviour exists, so the tip label is cleared rather than
            // keeping an earlier tip.
            string localizedTip = string.Empty;

            AdviceBehaviour ticker = FindObjectOfType<AdviceBehaviour>();
            if (ticker != null) {
                localizedTip = ticker.GetRandomAdvice();
            }
            else {
                Debug.LogError("no advice controller");
            }
            _tipText.text = localizedTip;
        }

        void OnDisable() {
            BackgroundAnimator.SetBool("FadeIn", false);
        }

        public void OnExit() {
            AdsMediationMainMenu ads = FindObjectOfType<AdsMediationMainMenu>();
            if (ads != null) {
                ads.OnPlayerWantExit();
            }

            // Exit goes through matchmaking when its singleton exists; otherwise the main menu
            // scene is loaded directly.
            if (PW_Matchmaking.Instance != null) {
                PW_Matchmaking.Instance.ExitToMainMenu();
            }
            else {
                Application.LoadLevelAsync("MainMenu");
            }
        }

        public void OnSettings() {
        }

        public void OnReturnToGame() {
            UIBattleInterface battle = FindObjectOfType<UIBattleInterface>();
            if (battle != null) {
                battle.DisablePause();
            }
            else {
                Debug.LogError("Error with panel");
            }
        }
    }
}
