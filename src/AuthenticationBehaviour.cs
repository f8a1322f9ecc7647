/*
 * Reacts to a failed sign-in status by showing a localized message box. A "Canceled" status only
 * records a PlayerPrefs flag. "InternalError" shows a fixed error text. Any other status shows a
 * generic error with the raw status appended. In every case, including "Canceled", a Google Play
 * description warning is then shown, and the caller's action is passed to that warning box as its
 * callback.
 */
using System;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.SocialPlatforms;

using I2.Loc;

public class AuthenticationBehaviour : CaltaTix.Legion.LegionBehaviour
{

    #region Methods

    void Start()
    {
    }

    void OnLevelWasLoaded()
    {
    }

    void OnAuthorizationFailed(string status, Action action)
    {
        var messageBox = FindObjectOfType<MainMenuUiMessageBox>();
        switch (status)
        {
            case "Canceled":
                // Stores 1 under "play_games_canceled" and shows no error box for this status; the
                // warning below still appears.
                PlayerPrefs.SetInt("play_games_canceled", 1);
                break;
            case "InternalError":
                messageBox.ShowMessageBox(
                ScriptLocalization.Get("QuarkErrorAuthorizationHeader"),
                ScriptLocalization.Get("InternalErrorAuthGooglePlay"),
                MainMenuUiMessageBoxType.Message);
                break;
            default:
                // Example: a status of "Timeout" shows the localized authorization message
                // followed by ": Timeout".
                messageBox.ShowMessageBox(
                ScriptLocalization.Get("QuarkErrorAuthorizationHeader"),
                ScriptLocalization.Get("QuarkErrorAuthorizationMessage") + ": " + status,
                MainMenuUiMessageBoxType.Message);
                break;
        }
        // This runs after the switch, so it follows every status. The passed action only runs
        // through this last box.
        messageBox.ShowMessageBox(
                ScriptLocalization.Get("Warning"),
                ScriptLocalization.Get("GooglePlayDesc"),
                MainMenuUiMessageBoxType.Message, action);
    }

    void OnDestroy()
    {
    }
    #endregion

}
