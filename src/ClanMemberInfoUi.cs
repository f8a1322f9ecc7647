/*
 * Detail window for one clan member, with a role picker and leave, kick and delete-clan buttons
 * that depend on the viewer's own role. Awake fills the picker with one localized key per ClanRole
 * value and sets which entries are usable. SetInfo then binds a member, selects its role and
 * re-runs the check of entries and buttons. Each action goes through ClanManager; the destructive
 * ones first ask for confirmation in MainMenuUiMessageBox and close this window after yes.
 */
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;

public class ClanMemberInfoUi : LegionBehaviour
{
    [SerializeField]
    private Text _playerName;

    [SerializeField]
    private Text _playerRole;

    [SerializeField]
    private Text _roleDescription;

    [SerializeField]
    private SelectionBox _selectionBox;

    [SerializeField]
    private GameObject _roleColumnObject;

    [SerializeField]
    private GameObject _leaveButton;

    [SerializeField]
    private GameObject _kickButton;

    [SerializeField]
    private GameObject _deleteButton;

    private ClanManager _clanManager;
    private MainMenuUiMessageBox _message;
    private ClanMember _member;

    private void Awake()
    {
        _clanManager = FindObjectOfType<ClanManager>();
        _message = FindObjectOfType<MainMenuUiMessageBox>();
        GenerateRoles();
        UpdateActiveButtons();
    }

    /// <summary>
    /// Генерация ролей
    /// </summary>
    private void GenerateRoles()
    {
        // Options follow Enum.GetValues order, and SetInfo and OnRoleSelectionChanged treat an
        // option index as the ClanRole value, so the enum values must run 0, 1, 2 and so on in
        // declaration order.
        System.Array values = System.Enum.GetValues(typeof(ClanRole));
        string[] strArray = new string[values.Length];
        for (int i = 0; i < strArray.Length; i++)
        {
            strArray[i] = "Clans/Role_" + values.GetValue(i);
        }

        _selectionBox.SetLocalizeKeys(strArray);
        // Index 2 is only a starting selection until SetInfo selects the member's real role.
        _selectionBox.SetSelectedIndex(2);
    }

    /// <summary>
    /// Обновляет кликабельность некоторых кнопок.
    /// </summary>
    private void UpdateActiveButtons()
    {
        if (_selectionBox._options.Length > 0)
        {
            // For an Owner, every role option is locked; for anyone else only option 0 is locked,
            // so the role at index 0 can never be picked.
            if (_member != null && _member.Role == ClanRole.Owner)
                for (int i = 0; i < _selectionBox._options.Length; i++)
                    _selectionBox.SetInteractibleIndex(false, i);
            else
                for (int i = 0; i < _selectionBox._options.Length; i++)
                    _selectionBox.SetInteractibleIndex(i != 0, i);
        }

        if (_member == null)
        {
            return;
        }

        // Leave is offered only on the viewer's own entry, when the viewer is not Owner and the
        // clan has more than one member.
        _leaveButton.SetActive(CoreModel.Profile.Id == _member.UserId && CoreModel.ClanRole > ClanRole.Owner && CoreModel.Clan.Members.Count > 1);
        // && binds tighter than ||, so an Owner may kick anyone but themself, and a Moderator may
        // kick only plain Members.
        _kickButton.SetActive(CoreModel.ClanRole == ClanRole.Owner && _member.UserId != CoreModel.Profile.Id || CoreModel.ClanRole == ClanRole.Moderator && _member.Role == ClanRole.Member);
        // Delete is offered only to an Owner who is the clan's last member.
        _deleteButton.SetActive(CoreModel.ClanRole == ClanRole.Owner && CoreModel.Clan.Members.Count == 1);
    }

    /// <summary>
    /// обновить информацию об пользователе
    /// </summary>
    /// <param name="user">Информация о пользователе клана.</param>
    /// <param name="playerName">Имя игрока.</param>
    /// <param name="role">Роль игрока.</param>
    public void SetInfo(ClanMember user, string playerName, ClanRole role)
    {
        _member = user;
        _playerName.text = playerName;
        _playerRole.text = I2.Loc.ScriptLocalization.Get("Clans/Role_" + role);
        _roleDescription.text = I2.Loc.ScriptLocalization.Get("Clans/RoleDesc_" + role);
        // The role's integer value also serves as the option index.
        _selectionBox.SetSelectedIndex((int)role);
        UpdateActiveButtons();
        // The role column is shown to a rank at or above Admin.
        _roleColumnObject.SetActive(CoreModel.ClanRole <= ClanRole.Admin);
    }

    /// <summary>
    /// Вызывается когда роль игрока изменилась.
    /// </summary>
    public void OnRoleSelectionChanged()
    {
        // Sends the picked index, cast back to ClanRole, for this member; _member must already be
        // set by SetInfo.
        _clanManager.ChangeRole(_member.UserId, (ClanRole)_selectionBox.SelectedIndex);
    }

    /// <summary>
    /// Запрос на кик игрока из клана.
    /// </summary>
    public void OnClickKickPlayerButton()
    {
        _message.ShowMessageBox(I2.Loc.ScriptLocalization.Get("Warning"), I2.Loc.ScriptLocalization.Get("Clans/YouRealyWantToKickThisPlayer"), MainMenuUiMessageBoxType.MessageChoose, KickPlayerClickOkay);
    }

    /// <summary>
    /// Вызывается когда игрок нажимает кнопку Да,во время кика игрока из клана.
    /// </summary>
    private void KickPlayerClickOkay()
    {
        _clanManager.KickFromClan(_member.UserId);
        // Closes the window right after sending the request, without waiting for a result.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Вызывает запрос выхода из клана.
    /// </summary>
    public void OnClickLeaveButton()
    {
        _message.ShowMessageBox(I2.Loc.ScriptLocalization.Get("Warning"), I2.Loc.ScriptLocalization.Get("Clans/YouRealyWantToLeaveFromClan"), MainMenuUiMessageBoxType.MessageChoose, LeaveFromClanClickOkay);
    }

    /// <summary>
    /// Выход из клана. 
    /// </summary>
    private void LeaveFromClanClickOkay()
    {
        _clanManager.LeaveClan();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Вызывает запрос на удаление клана.
    /// </summary>
    public void OnClickDeleteClanButton()
    {
        _message.ShowMessageBox(I2.Loc.ScriptLocalization.Get("Warning"), I2.Loc.ScriptLocalization.Get("Clans/YouRealyWantToDeleteClan"), MainMenuUiMessageBoxType.MessageChoose, LeaveFromClanClickOkay);
    }
}
