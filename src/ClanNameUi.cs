/*
 * Shows the local player's clan tag and name. It fills the text once the profile exists and again
 * on every CoreModel data update; without a profile or a clan, the text is left as it was.
 */
using System.Collections;
using System.Collections.Generic;
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;

public class ClanNameUi : LegionBehaviour
{
    [SerializeField]
    private Text _clanName;

    private void Awake()
    {
        CoreModel.DataUpdated += OnDataUpdated;
    }

    private IEnumerator Start()
    {
        // Waits one frame at a time until the profile has loaded.
        while (CoreModel.Profile == null)
        {
            yield return null;
        }

        UpdateInfo();
    }

    private void OnDataUpdated()
    {
        UpdateInfo();
    }

    /// <summary>
    /// Обновить информацию
    /// </summary>
    private void UpdateInfo()
    {
        if (CoreModel.Profile == null || !CoreModel.IsInClan())
        {
            return;
        }
        Clan clan = CoreModel.Clan;
        _clanName.text = clan.ColoredTagBrackets + " " + clan.Name;
    }

    private void OnDestroy()
    {
        CoreModel.DataUpdated -= OnDataUpdated;
    }
}
