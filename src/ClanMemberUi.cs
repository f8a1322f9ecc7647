/*
 * One member row in a clan list. SetInfo keeps the member for later reads and shows the name,
 * level, localized role in a role colour, online status and rank icon, plus a marker on the local
 * player's own row.
 */
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;

public class ClanMemberUi : LegionBehaviour
{
    [SerializeField]
    private Image _rankImage;

    [SerializeField]
    private Text _nameText;

    [SerializeField]
    private Text _levelText;

    [SerializeField]
    private Text _roleText;

    [SerializeField]
    private Text _onlineText;

    [SerializeField]
    private Image _isMeImage;

    private int cachedLevel;

    [SerializeField]
    [Header("Colors for Roles")]
    private Color _colorMember = Color.white;

    [SerializeField]
    private Color _colorModerator = Color.yellow;

    [SerializeField]
    private Color _colorAdmin = Color.red;

    /// <summary>
    /// Получить данные об участнике клана.
    /// </summary>
    public ClanMember Member
    {
        get;
        private set;
    }

    /// <summary>
    /// Установить информацию об участнике клана.
    /// </summary>
    /// <param name="member">Данные об участнике клана.</param>
    public void SetInfo(ClanMember member)
    {
        Member = member;
        _nameText.text = member.UserName;
        _levelText.text = member.Level.ToString();
        _roleText.text = I2.Loc.ScriptLocalization.Get("Clans/Role_" + member.Role);
        // The online label is optional in the prefab; without it the status is skipped.
        if (_onlineText != null)
        {
            _onlineText.text = member.IsOnline ? I2.Loc.ScriptLocalization.Get("Clans/StatusOnline") : string.Empty;
        }

        // Any role without a colour of its own, Owner among them, uses the member colour.
        switch (member.Role)
        {
            case ClanRole.Member:
                _roleText.color = _colorMember;
                break;
            case ClanRole.Moderator:
                _roleText.color = _colorModerator;
                break;
            case ClanRole.Admin:
                _roleText.color = _colorAdmin;
                break;
            default:
                _roleText.color = _colorMember;
                break;
        }

        // cachedLevel starts at 0, and the rank sprite is looked up only when the level differs
        // from the last one shown on this row. Reusing the row for a member of the same level
        // keeps the existing sprite.
        if (cachedLevel != member.Level)
        {
            cachedLevel = member.Level;
            _rankImage.sprite = Utilities.GetRankIco(member.Level);
        }

        _isMeImage.gameObject.SetActive(member.UserId == CoreModel.Profile.Id);
    }
}
