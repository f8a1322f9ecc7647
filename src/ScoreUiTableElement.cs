/*
 * One scoreboard row: UpdateData copies rank, kills, deaths and name from Data, which ScoreUiTable
 * sets before calling it. A null Data leaves the row unchanged.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Quark;
using UnityEngine;
using UnityEngine.UI;

public class ScoreUiTableElement : MonoBehaviour
{
    public Color currentPlayerColor;
    public Color otherPlayersColor;
    
    public Image rankImage;
    public Text rankText;
    public Text nicknameTextField;
    public Text fragScoreTextField;
    public Text deathScoreTextField;
    public Image rowBackground;
    public QuarkRoomPlayer Data { get; set; }

    public void UpdateData()
    {
        if (Data != null)
        {
            int rank = Data.Rank;
            Sprite icon = Utilities.GetRankIco(rank);
            rankImage.sprite = icon;
            rankImage.gameObject.SetActive(icon != null);
            rankText.text = rank.ToString();
            fragScoreTextField.text = Data.KillCount.ToString();
            deathScoreTextField.text = Data.DeathCount.ToString();
            nicknameTextField.text = Data.NameWithClan;
            bool isCurrent = Data.IsLocal();
            rowBackground.color = isCurrent ? currentPlayerColor : otherPlayersColor;
            float alpha = Data.IsActive ? 1 : 0.5f;
            
            // The text uses the other of the two row colors, so it contrasts with the background.
            // For an inactive player the color is multiplied by 0.5, which halves both RGB and
            // alpha, so (1,1,1,1) becomes (0.5,0.5,0.5,0.5).
            Color toChange = (isCurrent ? otherPlayersColor : currentPlayerColor) * alpha;
            nicknameTextField.color = toChange;
            fragScoreTextField.color = toChange;
            deathScoreTextField.color = toChange;
        }
    }
}
