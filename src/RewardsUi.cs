/*
 * Shows the end-of-round rewards panel. OnRoundFinished and OnChestsReceived hand in the round's
 * reward and chest lists, and AnimateExperience counts experience and soft money up into running
 * totals and a level bar. RecalculateRewards builds one row per reward type and one per chest the
 * local player owns. Update redraws the labels, slider and rank icons every frame from these
 * animated fields. OnDisable stops the animation, rebuilds the rows from the kept copies, empties
 * the working lists and restores the profile's level and experience.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

public partial class RewardsUi : LegionBehaviour
{
	[SerializeField] private AudioClip _addExperienceSound;
	[SerializeField] private AudioClip _rewardSound;
	[SerializeField] private Text _currentLevelLabel;
	[SerializeField] private Image _currentLevelImage;
	[SerializeField] private Text _nextLevelLabel;
	[SerializeField] private Image _nextLevelImage;
	[SerializeField] private Text _amountExperienceLabel;
	[SerializeField] private Text _amountMoneyLabel;
	[SerializeField] private Text _experienceLabel;
	[SerializeField] private Slider _experienceSlider;
	[SerializeField] private Transform _rewardsContainer;
	[SerializeField] private GameObject _rewardTemplate;
	[SerializeField] private GameObject _chestTemplate;
	[SerializeField] private Text StandartRewardExpiriences;
	[SerializeField] private Text StandartRewardSoft;
	[SerializeField] private Text PremiumRewewardExpiriences;
	[SerializeField] private Text PremiumRewardSoft;
	[SerializeField] private Text EnergyRewewardExpiriences;
	[SerializeField] private Text EnergyRewardSoft;
	[SerializeField] private RewardUiLine TotalStandartReward;
	[SerializeField] private RewardUiLine TotalPremiumReward;
	[SerializeField] private CanvasGroup PremiumRewardCanvas;
	[SerializeField] private CanvasGroup StandartRewardCanvas;


	[Header("Объект для рейтинговых игр")]
	[SerializeField] private GameObject _ratedGameObject;
	[Header("Объект для игр без рейтинга")]
	[SerializeField] private GameObject _notRatedGameObject;

	/// <summary>
	/// _rewards and _chestList are emptied by ResetRewards. The _old copies keep the same entries
	/// so RecalculateRewards can still build rows afterwards.
	/// </summary>
	private List<Reward> _rewards = new List<Reward>();
	private List<Reward> _oldRewards = new List<Reward>();
	private List<ChestReward> _chestList = new List<ChestReward>();
	private List<ChestReward> _oldChestList = new List<ChestReward>();
	private List<ChestElement> _chestElements = new List<ChestElement>();
	[SerializeField] private List<RewardUiLine> _rewardUiLine = new List<RewardUiLine>();

	private readonly List<RewardUiElement> _rewardsUiElements = new List<RewardUiElement>();

	private float _currentExperience;
	private float _currentExperienceThreshold;
	private float _expRound;
	private float _moneyRound;
	private int _currentLevel;
	/// <summary>
	/// Last levels whose rank icons were loaded, so the icon is looked up only when the level
	/// changes rather than every frame.
	/// </summary>
	private int _tempCurrentLevel;
	private int _tempNextLevel;
	private int _tempTotalExpRound;
	private int _tempTotalMoneyRound;
	/// <summary>
	/// Seconds gathered since the last experience tick sound; AnimateExperience resets it after
	/// each check.
	/// </summary>
	private float soundDelay = 0f;

	/// <summary>
	/// The templates are hidden because they are only sources for Instantiate. The profile values
	/// taken here are the starting point the animation counts up from.
	/// </summary>
	private void Awake()
	{
		_rewardTemplate.SetActive(false);
		_chestTemplate.SetActive(false);
		gameObject.SetActive(false);
		
		_currentExperience = CoreModel.Profile.Experience;
		_currentExperienceThreshold = CoreModel.Profile.ExperienceThreshold;
		_currentLevel = CoreModel.Profile.Level;
	}

	private void OnEnable()
	{
		_ratedGameObject.SetActive(!CoreModel.QuarkTournament.IsCustomGame);
		_notRatedGameObject.SetActive(CoreModel.QuarkTournament.IsCustomGame);

		var rewardUiElement = _rewardTemplate.GetComponent<RewardUiElement>();
		// Configures the template itself, which CreateReward instantiates, and turns the
		// experience and money parts on only for rated games.
		rewardUiElement.SetExpState(!CoreModel.QuarkTournament.IsCustomGame);
		rewardUiElement.SetMoneyState(!CoreModel.QuarkTournament.IsCustomGame);
		
		StartCoroutine(CalculateRewards());
	}
	
	private void OnDisable()
	{
		ResetRewards();
		gameObject.SetActive(false);
	}

	private void Update()
	{
		// GetRewardOfType throws InvalidOperationException when CoreModel.RemoteRewards holds no
		// Premium entry, and this runs every frame.
		var premiumStatus = GetRewardOfType(RewardType.Premium);
		var roundExpRound = Mathf.FloorToInt(_expRound);
		var monetRound = Mathf.FloorToInt(_moneyRound);
		var isPremium = CoreModel.Profile.HavePremium();
		var textExprience = roundExpRound;
		var textMoney = monetRound;

		_currentLevelLabel.text = _currentLevel.ToString();
		_nextLevelLabel.text = (_currentLevel + 1).ToString();
		_experienceLabel.text = Mathf.FloorToInt(_currentExperience) + "/" + _currentExperienceThreshold;
		// The fill is the fraction of the threshold reached, e.g. 150 of 600 gives 0.25.
		_experienceSlider.value = _currentExperience / _currentExperienceThreshold;
		_amountExperienceLabel.text = textExprience.ToString();
		_amountMoneyLabel.text = textMoney.ToString();
		// Without premium the premium block is fully opaque and the standard block is dimmed to
		// half; with premium it is the other way round.
		PremiumRewardCanvas.alpha = !isPremium ? 1: 0.5f;
		StandartRewardCanvas.alpha = !isPremium ? 0.5f : 1;

		SetCurrentRankIco(_currentLevel);
		SetNextRankIco(_currentLevel + 1);
	}
	
	/// <summary>
	/// Adds the reward at a constant rate over animateSeconds. For example, 80 experience over 0.8
	/// s gives 100 per second, so a 0.02 s frame adds 2. The last frame still adds its full share
	/// before the loop exits, so the total can run slightly past the reward.
	/// </summary>
	private IEnumerator AnimateExperience(KeyValuePair<RewardType, Reward> reward, float animateSeconds = 0.8f)
	{
		var timer = animateSeconds;
		var experienceSpeed = reward.Value.Experience / animateSeconds;
		var moneySpeed = reward.Value.SoftMoney / animateSeconds;

		while (true)
		{
			timer -= Time.deltaTime;

			var addExp = experienceSpeed * Time.deltaTime;
			_expRound += addExp;
			_currentExperience += addExp;
			var addMoney = moneySpeed * Time.deltaTime;
			_moneyRound += addMoney;

			soundDelay += 1 * Time.deltaTime;

			// Limits the tick sound to about once every 0.05 s, and plays it only while experience
			// is actually rising.
			if (soundDelay > 0.05)
			{
				if (addExp > 0)
				{
					PW_AudioSys.instance.Play(_addExperienceSound, transform, 1f, 1f, true, false, false);
				}

				soundDelay = 0;
			}

			// On level-up the bar restarts at 0, so any overflow past the threshold is dropped.
			// The new threshold is read from the profile.
			if (_currentExperience > _currentExperienceThreshold)
			{
				_currentExperience = 0;
				_currentExperienceThreshold = CoreModel.Profile.ExperienceThreshold;
				_currentLevel += 1;
			}

			if (timer <= 0f)
			{
				break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Linear search that returns the first match in CoreModel.RemoteRewards; it throws if none has
	/// the type.
	/// </summary>
	private Reward GetRewardOfType(RewardType rewardType)
	{
		var rewards = CoreModel.RemoteRewards;
		for (int i = 0; i < rewards.Count; i++)
		{
			if (rewards[i].Type == rewardType)
			{
				return rewards[i];
			}
		}
		
		throw new InvalidOperationException(string.Format("Reward with type \"{0}\" not found.", rewardType));
	}

	/// <summary>
	/// The list is copied twice, into a working copy and a kept copy. Later changes to the caller's
	/// list therefore do not reach this panel.
	/// </summary>
	public void OnRoundFinished(List<Reward> rewards)
	{
		_expRound = 0;
		_moneyRound = 0;
		_rewards = new List<Reward>(rewards);
		_oldRewards = new List<Reward>(rewards);
	}

	public void OnChestsReceived(List<ChestReward> chestRewards)
	{
		_chestList = new List<ChestReward>(chestRewards);
		_oldChestList = new List<ChestReward>(chestRewards);
	}

	private void SetCurrentRankIco(int level)
	{
		if (_tempCurrentLevel != level)
		{
			_currentLevelImage.sprite = Utilities.GetRankIco(level);
			_tempCurrentLevel = level;
		}
	}

	private void SetNextRankIco(int level)
	{
		if (_tempNextLevel != level)
		{
			_nextLevelImage.sprite = Utilities.GetRankIco(level);
			_tempNextLevel = level;
		}
	}

	/// <summary>
	/// Coroutines are stopped first so AnimateExperience cannot keep changing the fields that are
	/// reset here. The profile values are read again so the next showing starts from the stored
	/// profile.
	/// </summary>
	private void ResetRewards()
	{
		StopAllCoroutines();
		RecalculateRewards();
		_rewards.Clear();
		_chestList.Clear();
		_expRound = _tempTotalExpRound;
		_moneyRound = _tempTotalMoneyRound;
		_currentLevel = CoreModel.Profile.Level;
		_currentExperience = CoreModel.Profile.Experience;
		_currentExperienceThreshold = CoreModel.Profile.ExperienceThreshold;
	}

	private RewardUiElement CreateReward(Sprite icon, string title, string exp, string money)
	{
		var gameObject = Instantiate(_rewardTemplate);
		var rewardElement = gameObject.GetComponent<RewardUiElement>();
		// Assigning transform.parent keeps the world transform, so the scale is forced back to one
		// afterwards.
		gameObject.transform.parent = _rewardsContainer;
		gameObject.transform.localScale = Vector3.one;
		rewardElement.SetIcon(icon);
		rewardElement.SetTitle(title);
		rewardElement.SetExp(exp);
		rewardElement.SetMoney(money);
		
		gameObject.SetActive(true);

		return rewardElement;
	}

	private ChestElement CreateChest(string chestName)
	{
		var gameObject = Instantiate(_chestTemplate);
		var chestElement = gameObject.GetComponent<ChestElement>();
		// SetParent with false keeps the template's local position, rotation and scale under the
		// container.
		gameObject.transform.SetParent(_rewardsContainer, false);
		chestElement.SetInfo(string.Empty,chestName);
		gameObject.SetActive(true);
		
		return chestElement;
	}

	private void RecalculateRewards()
	{
		// Rows from a previous build are destroyed first so repeated calls do not stack
		// duplicates.
		foreach (var rewardsUiElement in _rewardsUiElements)
		{
			Destroy(rewardsUiElement.gameObject);
		}
		_rewardsUiElements.Clear();
		
		var combineRewards = new Dictionary<RewardType, Reward>();
		var count = new Dictionary<RewardType, int>();
		// Merges rewards of the same type with Reward's + operator and counts them. For example,
		// three Kill rewards of 10 experience each give one row showing "+30" with count 3.
		foreach (var reward in _oldRewards)
		{
			if (!combineRewards.ContainsKey(reward.Type))
			{
				combineRewards.Add(reward.Type, reward);
				count.Add(reward.Type, 1);
			}
			else
			{
				combineRewards[reward.Type] += reward;
				count[reward.Type]++;
			}
		}
		
		foreach (var reward in combineRewards)
		{
			var rewardElement = (CreateReward(reward.Value.Icon, GetDescriptionReward(reward.Key, count[reward.Key]), 
				"+" + reward.Value.Experience, "+" + reward.Value.SoftMoney));
			_rewardsUiElements.Add(rewardElement);
			// Turning ignoreLayout off lets the container's layout position the new row.
			rewardElement.GetComponent<LayoutElement>().ignoreLayout = false;
		}

		foreach (var chest in _chestElements)
		{
			Destroy(chest.gameObject);
		}
		_chestElements.Clear();

		foreach (ChestReward chest in _oldChestList)
		{
			// A chest id of 0 is skipped and gets no row.
			if (chest.ChestId == 0)
			{
				continue;
			}

			
			// The list can hold chests for other players, so only the local player's chests are
			// shown.
			if (chest.UserId != CoreModel.LocalQuarkPlayer.Id)
			{
				continue;
			}

			var chestType = CoreModel.StaticGameData.GetChest(chest.ChestId);
			ChestElement chestElement = CreateChest(chestType.Name);
			_chestElements.Add(chestElement);
			chestElement.GetComponent<LayoutElement>().ignoreLayout = false;
		}
	}

	private string GetDescriptionReward(RewardType rewardType, int count)
	{
		// Counted events put the count in front of the localized text, e.g. count 3 for Kill gives
		// "3" followed by the kills text. All win types share the victory text and all lose types
		// share the completion text, with no count. Any other type falls back to its enum name.
		switch (rewardType)
		{
			case RewardType.Kill:
				return count + ScriptLocalization.Get("Battle/FinalScoreKills");
			case RewardType.DoubleKill:
				return count + ScriptLocalization.Get("Battle/FinalScoreDoubleKills");
			case RewardType.TripleKill:
				return count + ScriptLocalization.Get("Battle/FinalScoreTripleKills");
			case RewardType.Headshot:
				return count + ScriptLocalization.Get("Battle/FinalScoreHeadshots");
			case RewardType.LongShot:
				return count + ScriptLocalization.Get("Battle/FinalScoreLongshots");
			case RewardType.GrenadeKill:
				return count + ScriptLocalization.Get("Battle/FinalScoreGrenadeKills");
			case RewardType.MeleeKill:
				return count + ScriptLocalization.Get("Battle/FinalScoreMeleeKills");
			case RewardType.Assist:
				return count + ScriptLocalization.Get("Battle/FinalScoreKillAssists");
			case RewardType.Sucide:
				return count + ScriptLocalization.Get("Battle/FinalScoreSuicide");
			case RewardType.TeamSquadWin:
			case RewardType.TeamDeathMatchWin:
			case RewardType.DeathMatchWin:
				return ScriptLocalization.Get("Battle/FinalScoreVictory");
			case RewardType.TeamSquadLose:
			case RewardType.TeamDeathMatchLose:
			case RewardType.DeathMatchLose:
				return ScriptLocalization.Get("Battle/FinalScoreCompletion");
		}
		
		return rewardType.ToString();
	}
}
