/*
 * Starts an advert through the Quark service when GetGold is called. OnSuccess shows a localized
 * warning in the scene's message box once the ad maximum is reached.
 */
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.Advertisements;


    public class MainMenuUIGetGoldFromAdsPanel : LegionBehaviour
    {
        private MainMenuUiMessageBox _messageBox;
        void Start()
        {
            // Looked up in Start, so OnSuccess needs Start to have run and a message box in the
            // scene.
            _messageBox =  FindObjectOfType<MainMenuUiMessageBox>();
        }

        public void GetGold(System.Action<ShowResult> result = null)
        {
			CoreModel.Quark.AdvertStart();
        }

        private void OnSuccess(bool isMaximumReached)
        {
            if (isMaximumReached)
            {
                _messageBox.ShowMessageBox(I2.Loc.ScriptLocalization.Get("Warning"),
                    I2.Loc.ScriptLocalization.Get("YouReachMaximumOfAds"), MainMenuUiMessageBoxType.Message);
            }
        }
    }
