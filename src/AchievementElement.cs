/*
 * Shows one achievement as a row in a list: its icon, title and progress. When the row is
 * selected, it copies the same data into a shared detail view. The owning panel calls
 * SetAchievement first with the progress data, then SetAchievementDescription once the icon and
 * title have loaded. OnSelectedItem needs both of those calls to have happened and AchievementView
 * to be assigned. Incremental achievements show steps, and other achievements show a percent out
 * of 100.
 */
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class AchievementElement : MonoBehaviour
{
  [SerializeField]
  private Image _icon;

  [SerializeField]
  private Text _title;

  [SerializeField]
  private Text _progressText;

  [SerializeField]
  private Slider _progressSlider;

  private Toggle _toggle;
  private IAchievement _currentAchievement;
  private IAchievementDescription _currentAchievementDescription;

  /// <summary>
  /// Looks up the Toggle on first use, so the property also works if it is used before Awake has
  /// cached the Toggle.
  /// </summary>
  public bool IsSelected
  {
    get
    {
      if (_toggle == null)
      {
        _toggle = GetComponent<Toggle>();
      }
      return _toggle.isOn;
    }
    set
    {
      if (_toggle == null)
      {
        _toggle = GetComponent<Toggle>();
      }
      _toggle.isOn = value;
    }
  }


  public AchievementView AchievementView { get; set; }

  void Awake()
  {
    _toggle = GetComponent<Toggle>();
  }

  public void SetAchievement(IAchievement achievement)
  {
    _currentAchievement = achievement;

    // Incremental achievements show steps, e.g. 3/10, and others show percent, e.g. 45/100. The
    // slider uses the same maximum, so its fill matches the text.
    var progress = ((PlayGamesAchievement)_currentAchievement);
    _progressText.text =
      (progress.isIncremental ? progress.currentSteps : achievement.percentCompleted) + "/" +
      (progress.isIncremental ? progress.totalSteps : 100);
    _progressSlider.maxValue = (progress.isIncremental ? progress.totalSteps : 100);
    // The cast truncates the percent for the slider, so 45.9 shows as 45.
    _progressSlider.value = (int)(progress.isIncremental ? progress.currentSteps : achievement.percentCompleted);

    // A grey tint marks achievements that are not yet completed.
    _icon.color = achievement.completed ? Color.white : Color.grey;
  }

  public void SetAchievementDescription(IAchievementDescription achievementDescription)
  {
    _currentAchievementDescription = achievementDescription;
    if (achievementDescription.image != null)
    {
      // Builds a sprite that covers the whole texture with a centred pivot. Without an image, the
      // icon keeps its previous sprite.
      _icon.sprite = Sprite.Create(achievementDescription.image,
        new Rect(0,
                 0, achievementDescription.image.width, achievementDescription.image.height),
        new Vector2(0.5f,
                    0.5f));
    }

    _title.text = achievementDescription.title;
  }

  /// <summary>
  /// Fills the shared detail view from the stored description, computing progress the same way
  /// SetAchievement does.
  /// </summary>
  public void OnSelectedItem()
  {
    var achievement = ((PlayGamesAchievement)_currentAchievementDescription);
    if (_currentAchievementDescription.image != null)
    {
      this.AchievementView.Icon.sprite = Sprite.Create(_currentAchievementDescription.image,
        new Rect(0,
                 0, _currentAchievementDescription.image.width, _currentAchievementDescription.image.height),
        new Vector2(0.5f,
                    0.5f));
    }

    this.AchievementView.Title.text = _currentAchievementDescription.title;
    this.AchievementView.Description.text = _currentAchievementDescription.achievedDescription;
    this.AchievementView.ProgressSlider.maxValue = (achievement.isIncremental ? achievement.totalSteps : 100);
    this.AchievementView.ProgressSlider.value = (int)(achievement.isIncremental
      ? achievement.currentSteps
      : achievement.percentCompleted);
    this.AchievementView.ProgressText.text = (achievement.isIncremental
        ? achievement.currentSteps
        : achievement.percentCompleted) + "/" +
      (achievement.isIncremental ? achievement.totalSteps : 100);
  }
}
