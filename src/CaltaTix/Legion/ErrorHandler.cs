/*
 * Registers a Unity log callback that reacts to a logged exception by showing a localized error
 * message box. When the user confirms, the handler destroys the core holder, disconnects from the
 * network and reloads the Preloader scene.
 */
using UnityEngine;
using I2.Loc;
using System;

namespace CaltaTix.Legion
{
    public class ErrorHandler : LegionBehaviour
    {
        /// <summary>
        /// Cleared while an error box is open, so later exceptions are ignored until OK is pressed.
        /// It is set back to true if no message box exists, so a later exception can try again.
        /// </summary>
        private bool _isNotBusy = true;

        void Awake()
        {
            Application.RegisterLogCallback(WatchUnexpectedException);
        }

        void WatchUnexpectedException(string message, string trace, LogType logType)
        {
            if (logType == LogType.Exception && _isNotBusy)
            {
                _isNotBusy = false;
                MainMenuUiMessageBox msgBox = GameObject.FindObjectOfType<MainMenuUiMessageBox>();
                if (msgBox == null)
                {
                    _isNotBusy = true;
                    return;
                }
                string errorDesc = ScriptLocalization.Get("ErrorUnknownDesc", false) + " " + message;
  
                msgBox.ShowMessageBox(
                    ScriptLocalization.Get("Error", false),
                    errorDesc,
                    MainMenuUiMessageBoxType.Message,
                    HandleMessageBoxOk,
                    true
                );
            }
        }


        private void HandleMessageBoxOk()
        {
            _isNotBusy = true;
            LegionCoreHolder holder = GameObject.FindObjectOfType<LegionCoreHolder>();
            // Destroy is given the LegionCoreHolder component, so it removes the component rather
            // than its GameObject.
            GameObject.Destroy(holder);

            // Uses the matchmaking singleton's SafeDisconnect when that singleton exists, and
            // otherwise calls Photon's Disconnect directly.
            if (PW_Matchmaking.Instance != null)
            {
                PW_Matchmaking.Instance.SafeDisconnect();
            }else
            {
                PhotonNetwork.Disconnect();
            }

          
            Application.LoadLevel("Preloader");
        }
    }

}
