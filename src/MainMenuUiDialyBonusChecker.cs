/*
 * Waits until the core model has finished loading data. After a just-finished tutorial, it reloads
 * the profile and clears the tutorial flag. It then listens for the model's ShowCalendar event
 * and, three seconds after each event, switches the menu to the daily rewards state and fills the
 * calendar panel. The subscription is removed when this object is destroyed.
 */
using UnityEngine;
using System.Collections;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using System.Collections.Generic;
using CaltaTix.Legion.Tutorial;

public class MainMenuUiDialyBonusChecker : LegionBehaviour
{
    MainMenuUiState _mainMenuUiState;
    public MainMenuUiDailyBonusBehaviour _mainMenuDialyBonus;

    IEnumerator Start()
    {
        if (_mainMenuUiState == null)
        {
            _mainMenuUiState = FindObjectOfType<MainMenuUiState>();
        }

        // This polls once per frame, so the ShowCalendar subscription happens only after the data
        // load completes.
        while (!CoreModel.IsDataLoadComplete)
        {
            yield return null;
        }

        // After load tutorial
        if (TutorialLoader.TutorialCompleted)
        {
            CoreModel.Quark.LoadProfile();
            // The flag is cleared so the profile reload happens once per completed tutorial.
            TutorialLoader.TutorialCompleted = false;
        }

        CoreModel.Quark.ShowCalendar += OnRewardRecived;
    }

    void OnRewardRecived(List<UserReward> dailyRewards, int currentReward)
    {
        StartCoroutine(ShowRewaredEnumerator(dailyRewards, currentReward));
    }

    IEnumerator ShowRewaredEnumerator(List<UserReward> dailyRewards, int currentReward)
    {
        yield return new WaitForSeconds(3);

        // The state changes before LoadRewards. LoadRewards positions the scroll bar only if the
        // panel is active at that moment; otherwise the panel's OnEnable does it.
        _mainMenuUiState.ChangeState(MainMenuUiState.UserInterfaceState.DialyRewards);
        _mainMenuDialyBonus.LoadRewards(dailyRewards, currentReward);
    }

    void OnDestroy()
    {
        CoreModel.Quark.ShowCalendar -= OnRewardRecived;
    }
}
