/*
 * Pairs a reward name with its sprite. The sprite is either given directly or loaded from
 * Resources by name, and both are read-only after construction.
 */
using System;
using UnityEngine;

namespace CaltaTix.Legion.UI
{
    [Serializable]
    public class RewardSprite
    {

        public RewardSprite(Sprite sprite, string rewardName)
        {
            _rewardName = rewardName;
            Sprite = sprite;
        }

        public RewardSprite(string rewardName)
        {
            _rewardName = rewardName;
            // The path is "RewardIco/Reward" plus the name, so "Gold" loads
            // "RewardIco/RewardGold"; Resources.Load yields null when no sprite is there.
            Sprite = Resources.Load<Sprite>("RewardIco/Reward" + _rewardName);
        }

        private Sprite _sprite;
        private string _rewardName;
        public Sprite Sprite
        {
            get { return _sprite; }
            private set { _sprite = value; }
        }

        public string GetRewardName() 
        {
            return _rewardName;
        }

    }

}
