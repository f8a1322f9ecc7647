/*
 * Holds the avatar image, nickname text and score text of one leaderboard row.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreElement : MonoBehaviour {

	public Image Avatar;
	public Text Nickname;
	public Text Score;


}
