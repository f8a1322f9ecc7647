/*
 * Fills the level-up popup with a message text and a rank icon, plays RewardSound at the main
 * camera when one is set, and starts the "LevelUpAnimation" state when an animator is assigned.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class UILevelUpReward : MonoBehaviour
{
    public Animator AnimationController;
    public Image RankIcon;
    public Text KillMessage;
    public AudioClip RewardSound;



    public void SetKillMessage(string message, Sprite rankIco)
    {
        KillMessage.text = message;

        RankIcon.sprite = rankIco;
        if (RewardSound != null)
        {
            PW_AudioSys.instance.Play(RewardSound, Camera.main.transform, 1f, 1f, true, false);

        }
        
        if (AnimationController != null)
        {
            AnimationController.Play("LevelUpAnimation");
        }
    }
}
