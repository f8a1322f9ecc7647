/*
 * One row in a clan list: SetInfo keeps the short clan data for later reads through Clan and
 * writes the name, member count and score into the row.
 */
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;

public class ClanElementUi : LegionBehaviour
{
    [SerializeField]
    private Text _clanName;

    [SerializeField]
    private Text _membersText;

    [SerializeField]
    private Text _scoreText;

    [SerializeField]
    private Image _isMyClanImage;

    private ClanShort _clan;

    /// <summary>
    /// Получить кратчайшие данные о клане.
    /// </summary>
    public ClanShort Clan
    {
        get
        {
            return _clan;
        }
    }

    /// <summary>
    /// Устанавливает информацию о клане.
    /// </summary>
    /// <param name="clan">Данные о клане.</param>
    public void SetInfo(ClanShort clan)
    {
        _clan = clan;
        _clanName.text = clan.ColoredTagBrackets + " " + clan.Name;
        _membersText.text = clan.MembersCount + "/" + clan.MaxMembers;
        // A score of 0 leaves the field blank instead of showing "0".
        _scoreText.text = clan.Score == 0 ? string.Empty : clan.Score.ToString();
        // Marks the row when its clan id matches the ClanId in the local profile.
        _isMyClanImage.gameObject.SetActive(clan.Id == CoreModel.Profile.ClanId); 
    }
}
