/*
 * Reports achievements to the social platform and keeps local progress in PlayerPrefs, under a
 * prefix plus the achievement id. Unlock stores its key only after reporting while signed in, so
 * an unlock made while signed out is tried again on a later call. Increment always adds the steps
 * to the local count but sends them only when signed in.
 */
using GooglePlayGames;
using UnityEngine;

public class AchievementsManager
{
    private const string ACHIEVEMENT_UNLOCKED_NAME = "ACHIEVEMENT_UNLOCK_";
    private const string ACHIEVEMENT_INCREMENT_NAME = "ACHIEVEMENT_INCREMENT_";
    private static MainMenuUiNotify _notify;

    private static MainMenuUiNotify Notify
    {
        get { return _notify ?? (_notify = GameObject.FindObjectOfType<MainMenuUiNotify>()); }
    }

    public static void Unlock(string achievementId, string achievementName = "")
    {
        // A local flag means it was already handled; it is set only when the user was signed in
        // and the unlock was sent.
        if(PlayerPrefs.HasKey(ACHIEVEMENT_UNLOCKED_NAME + achievementId))
            return;

        if (Social.localUser.authenticated)
        {
            Social.ReportProgress(achievementId, 100.0, null);

            PlayerPrefs.SetInt(ACHIEVEMENT_UNLOCKED_NAME + achievementId, 1);
        }
    }

    public static void Increment(string achievementId, string achievementName = "", int steps = 1)
    {
        // GetInt returns 0 for a missing key, so the first increment stores just the steps.
        var currentStep = PlayerPrefs.GetInt(ACHIEVEMENT_INCREMENT_NAME + achievementId);

        if (Social.localUser.authenticated)
            PlayGamesPlatform.Instance.IncrementAchievement(achievementId, steps, null);

        PlayerPrefs.SetInt(ACHIEVEMENT_INCREMENT_NAME + achievementId, currentStep + steps);
    }
}
