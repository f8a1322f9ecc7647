using System.Collections;
using System.Collections.Generic;
using CaltaTix.Legion.Dom;

public partial class RewardsUi
{
	/// <summary>
	/// The round summary: builds the reward rows, fills the columns (standard, premium, energy
	/// bonus) and their totals, stores the round totals that ResetRewards snaps to, then animates
	/// the experience and money of each reward type in turn and ends with the reward sound.
	/// </summary>
	private IEnumerator CalculateRewards()
	{
		RecalculateRewards();

		Bonus standart = new Bonus();
		Bonus premium = new Bonus();
		Bonus energy = new Bonus();
		int totalExp = 0;
		int totalMoney = 0;
		var combineRewards = new Dictionary<RewardType, Reward>();
		foreach (Reward reward in _rewards)
		{
			totalExp += reward.Experience;
			totalMoney += reward.SoftMoney;
			if (reward.Bonuses != null)
			{
				AddBonus(standart, reward.Bonuses.Base);
				AddBonus(standart, reward.Bonuses.Weapon);
				AddBonus(premium, reward.Bonuses.Premium);
				AddBonus(energy, reward.Bonuses.TimeBooster);
			}
			if (combineRewards.ContainsKey(reward.Type))
			{
				combineRewards[reward.Type] += reward;
			}
			else
			{
				combineRewards.Add(reward.Type, reward);
			}
		}
		_tempTotalExpRound = totalExp;
		_tempTotalMoneyRound = totalMoney;

		StandartRewardExpiriences.text = standart.Experience.ToString();
		StandartRewardSoft.text = standart.SoftMoney.ToString();
		PremiumRewewardExpiriences.text = premium.Experience.ToString();
		PremiumRewardSoft.text = premium.SoftMoney.ToString();
		EnergyRewewardExpiriences.text = energy.Experience.ToString();
		EnergyRewardSoft.text = energy.SoftMoney.ToString();

		// Energy counts in both totals; the premium total adds the premium bonus.
		TotalStandartReward.ResetValues();
		TotalStandartReward.SetValues(standart.Experience + energy.Experience, standart.SoftMoney + energy.SoftMoney);
		TotalPremiumReward.ResetValues();
		TotalPremiumReward.SetValues(standart.Experience + energy.Experience + premium.Experience, standart.SoftMoney + energy.SoftMoney + premium.SoftMoney);
		foreach (RewardUiLine line in _rewardUiLine)
		{
			Bonus bonus = line._rewardUiLineType == RewardUiLineType.Premium ? premium : line._rewardUiLineType == RewardUiLineType.Energy ? energy : standart;
			line.ResetValues();
			line.SetValues(bonus.Experience, bonus.SoftMoney);
		}

		foreach (KeyValuePair<RewardType, Reward> reward in combineRewards)
		{
			yield return StartCoroutine(AnimateExperience(reward));
		}

		if (_rewardSound != null)
		{
			PW_AudioSys.instance.Play(_rewardSound, transform, 1f, 1f, true);
		}
	}

	private static void AddBonus(Bonus sum, Bonus bonus)
	{
		if (bonus == null)
		{
			return;
		}
		sum.Experience += bonus.Experience;
		sum.SoftMoney += bonus.SoftMoney;
	}
}
