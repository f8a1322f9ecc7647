/*
 * Panel for the local player's own clan, with a header, an editable status message, a member list
 * and a pop-up with details of a chosen member. Awake subscribes to CoreModel.DataUpdated; Start
 * and every data update run UpdateInfo, which does nothing unless the player is in a clan. A
 * clicked member row calls OnClanMemberSelected, which remembers the row and opens the detail
 * window. Finishing an edit of the status field sends the text to ClanManager.
 */
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;

public class ClanInfoUi : LegionBehaviour
{
    [SerializeField]
    private Text _clanMembersCount;

    [SerializeField]
    private Text _clanName;

    [SerializeField]
    private InputField _clanStatusMessage;

    [Header("Members:")]
    [SerializeField]
    private Transform _membersContainer;

    [SerializeField]
    private GameObject _memberTemplate;
    
    [Header("User Info Window:")]
    [SerializeField]
    private GameObject _memberWindow;

    [SerializeField]
    private ChatUi _chatUi;

    private ClanMemberInfoUi _memberWindowInfoUi;
    private ClanManager _clanManager;
    private ClanMemberUi _selectedUser;
    /// <summary>
    /// Last status message posted to chat, so that repeated data updates do not post the same text
    /// again.
    /// </summary>
    private string _cachedStatusMessage;

    private void Awake()
    {
        _clanManager = FindObjectOfType<ClanManager>();
        _memberWindowInfoUi = _memberWindow.GetComponent<ClanMemberInfoUi>();
        CoreModel.DataUpdated += OnDataUpdated;
        // Hidden so the template row itself never shows up as a member.
        _memberTemplate.SetActive(false);
    }

    private void OnEnable()
    {
        // Each time the panel is enabled, the member window starts closed.
        OpenMemberInfo(false);
    }

    private void Start()
    {
        UpdateInfo();
    }

    private void OnDataUpdated()
    {
        UpdateInfo();
    }

    private void UpdateInfo()
    {
        if (!CoreModel.IsInClan())
        {
            return;
        }
        UpdateUiFields();
        GenerateMemberList();
        SendStatusMessageToChat();
    }

    /// <summary>
    /// Обновить элементы Ui
    /// </summary>
    private void UpdateUiFields()
    {
        Clan clan = CoreModel.Clan;
        if (clan == null)
        {
            return;
        }

        _clanMembersCount.text = I2.Loc.ScriptLocalization.Get("Clans/CLANMEMBERS") + ": <color=orange>" + clan.Members.Count + "/" + clan.MaxMembers + "</color>";
        _clanName.text = clan.ColoredTagBrackets + " " + clan.Name;
        _clanStatusMessage.text = clan.Message;
        // A rank at or above Admin may edit the status message; for every other role the field is read-only.
        _clanStatusMessage.interactable = CoreModel.ClanRole <= ClanRole.Admin;
    }

    /// <summary>
    /// Отправить в чат информацию о статусе клана.
    /// </summary>
    private void SendStatusMessageToChat()
    {
        Clan clan = CoreModel.Clan;
        if (clan == null)
        {
            return;
        }

        if (clan.Message != _cachedStatusMessage)
        {
            // An empty message returns before the cache is written. So if the status goes "A",
            // then "", then "A" again, the second "A" equals the cache and is not posted.
            if (string.IsNullOrEmpty(clan.Message))
            {
                return;
            }
            _chatUi.AddMessage(new ChatMessage(clan.Message, I2.Loc.ScriptLocalization.Get("Clans/StatusMessage")));
            _cachedStatusMessage = clan.Message;
        }
    }

    /// <summary>
    /// Генерировать список участников.
    /// </summary>
    private void GenerateMemberList()
    {
        Clan clan = CoreModel.Clan;
        // Reached only through UpdateInfo after IsInClan has returned true, which this line relies
        // on for CoreModel.Clan.
        GameObjectUtils.SetListElementCount(clan.Members.Count, _membersContainer, _memberTemplate);

        for (int i = 0; i < clan.Members.Count; i++)
        {
            ClanMember member = clan.Members[i];
            Transform child = _membersContainer.GetChild(i);
            ClanMemberUi clanUi = child.GetComponent<ClanMemberUi>();
            clanUi.SetInfo(member);
        }
    }

    /// <summary>
    /// Открыть информацию об участнике клана.
    /// </summary>
    /// <param name="isActive">Если true, то окно активно и видно.</param>
    public void OpenMemberInfo(bool isActive)
    {
        _memberWindow.SetActive(isActive);
        // Opening with no member selected shows the window without refreshing its contents.
        if (isActive && _selectedUser != null)
        {
            _memberWindowInfoUi.SetInfo(_selectedUser.Member, _selectedUser.Member.UserName, _selectedUser.Member.Role);
        }
    }

    /// <summary>
    /// Вызывается когда пользователь выбран.
    /// </summary>
    /// <param name="clanMemberUi">Ui информация об участнике клана.</param>
    public void OnClanMemberSelected(ClanMemberUi clanMemberUi)
    {
        _selectedUser = clanMemberUi;
        OpenMemberInfo(true);
    }

    /// <summary>
    /// Вызывается когда поле сообщения клана изменяется.
    /// </summary>
    public void OnStatusMessageEditEnd()
    {
        // Sends whatever the field holds, including unchanged or empty text.
        _clanManager.ClanSetMessage(_clanStatusMessage.text);
    }

    private void OnDestroy()
    {
        CoreModel.DataUpdated -= OnDataUpdated;
    }
}
