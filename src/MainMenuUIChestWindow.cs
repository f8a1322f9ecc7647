/*
 * Forwards two reward-reveal callbacks to the linked MainMenuUIChestBonusBehaviour for sounds,
 * doing nothing when none is assigned.
 */
using UnityEngine;

public class MainMenuUIChestWindow : MonoBehaviour {

	public MainMenuUIChestBonusBehaviour _chestBehaviour;

    public void PlayReciveEvent()
    {
        if (_chestBehaviour != null)
        {
            _chestBehaviour.OnRewardShowed();
        }
    }

    public void PLayStartOpen()
    {
        if (_chestBehaviour != null)
        {
            _chestBehaviour.OnRewardStartOpen();
        }
    }
}
