/*
 * Builds the achievement list each time the panel is enabled. If the local user is signed in, it
 * loads achievements and creates one row per achievement from a hidden template. It then loads
 * descriptions, fills each row's icon and title in turn, and selects the first row. Platform
 * callbacks are moved onto the game thread before they touch Unity objects. A loading panel hides
 * the list and the detail view until filling ends. Disabling the panel destroys every row, so the
 * next enable starts fresh.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.OurUtils;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AchievementsPanel : MonoBehaviour
{
  [SerializeField]
  private RectTransform _achievementTemplate;

  [SerializeField]
  private GameObject _loadingPanel;

  [SerializeField]
  private AchievementView _achievementView;

  [SerializeField]
  private GameObject _noAuthorizedPanel;

  /// <summary>
  /// Rows are keyed by achievement id so that each description can find its row; a duplicate id
  /// would make Add throw.
  /// </summary>
  private readonly Dictionary<string, AchievementElement> _achievementElements = new Dictionary<string, AchievementElement>();

  private void Awake()
  {
    // The template stays inactive, and only its clones are shown.
    _achievementTemplate.gameObject.SetActive(false);
    _noAuthorizedPanel.SetActive(false);
    SetLoadingState(false);
  }

  private void OnEnable()
  {
    if (!Social.localUser.authenticated)
    {
      _noAuthorizedPanel.SetActive(true);
      _achievementView.gameObject.SetActive(false);
      return;
    }

    _noAuthorizedPanel.SetActive(false);
    SetLoadingState(true);
    Social.LoadAchievements(OnAchievementsLoaded);
  }

  public void ShowPlayGames()
  {
    Social.ShowAchievementsUI();
  }

  private void OnAchievementsLoaded(IAchievement[] achievements)
  {
    PlayGamesHelperObject.RunOnGameThread(() =>
    {
      // Ignores results that arrive after the panel was disabled, or when rows already exist, so a
      // repeated callback does not build the list twice.
      if (!isActiveAndEnabled || _achievementElements.Count > 0)
      {
        return;
      }

      GenerateAchievementList(achievements);
      // Descriptions are requested only after the rows exist, because FillAchievementsList looks
      // rows up by id.
      Social.LoadAchievementDescriptions(OnAchievementsDescriptionsLoaded);
    });
  }

  private void OnAchievementsDescriptionsLoaded(IAchievementDescription[] achievementDescriptions)
  {
    PlayGamesHelperObject.RunOnGameThread(() =>
    {
      if (!isActiveAndEnabled)
      {
        return;
      }

      StartCoroutine(FillAchievementsList(achievementDescriptions));
    });
  }

  private void GenerateAchievementList(IAchievement[] achievements)
  {
    foreach (var achievement in achievements)
    {
      var achivementTransfrom = Instantiate(_achievementTemplate);
      var element = achivementTransfrom.GetComponent<AchievementElement>();
      // Each clone goes under the template's parent with unit scale, so it sits beside the
      // template in the same layout.
      achivementTransfrom.parent = _achievementTemplate.parent;
      achivementTransfrom.localScale = Vector3.one;
      achivementTransfrom.gameObject.SetActive(true);

      element.AchievementView = _achievementView;
      element.SetAchievement(achievement);
      _achievementElements.Add(achievement.id, element);
    }
  }

  private IEnumerator FillAchievementsList(IAchievementDescription[] achievementDescriptions)
  {
    foreach (var achievementDescription in achievementDescriptions)
    {
      // Skips descriptions that have no matching achievement row.
      if (!_achievementElements.ContainsKey(achievementDescription.id))
      {
        continue;
      }

      var achievement = (PlayGamesAchievement) achievementDescription;
      var icon = achievementDescription.image;

      // Waits for this achievement's icon to load before applying the description, so the rows
      // fill one at a time.
      yield return StartCoroutine(achievement.WaitLoadIcon());

      _achievementElements[achievementDescription.id].SetAchievementDescription(
          achievementDescription);
    }

    if (_achievementElements.Count > 0)
    {
      // Selects the first row the dictionary enumerates; this is skipped when no achievements were
      // loaded.
      _achievementElements.Values.ElementAt(0).IsSelected = true;
    }

    SetLoadingState(false);
  }

  private void SetLoadingState(bool state)
  {
    _loadingPanel.SetActive(state);
    // Hides the list container and the detail view while loading, and shows them again afterwards.
    _achievementTemplate.parent.gameObject.SetActive(!state);
    _achievementView.gameObject.SetActive(!state);
  }

  private void OnDisable()
  {
    foreach (var achievementElement in _achievementElements)
    {
      // Destroys every row and empties the map, so the Count check in OnAchievementsLoaded lets
      // the next enable rebuild the list.
      Destroy(achievementElement.Value.gameObject);
    }

    _achievementElements.Clear();
  }
}
