/*
 * Shows a given clan's name, its member count out of the maximum, and one row per member.
 * SetClanInfo stores the clan and then fills both the header fields and the member list from it,
 * so nothing is shown until it is called.
 */
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;

public class ClanAboutInfoUi : MonoBehaviour
{
    [SerializeField]
    private Text _clanMembersCount;

    [SerializeField]
    private Text _clanName;

    [Header("Members:")]
    [SerializeField]
    private Transform _membersContainer;

    [SerializeField]
    private GameObject _memberTemplate;

    private Clan _clan;

    /// <summary>
    /// Установить информацию о клане.
    /// </summary>
    /// <param name="clan">Клан чью информацию надо отобразить.</param>
    public void SetClanInfo(Clan clan)
    {
        _clan = clan;
        UpdateUiFields();
        GenerateMemberList();
    }

    /// <summary>
    /// Обновить элементы Ui.
    /// </summary>
    private void UpdateUiFields()
    {
        // Shown as current/maximum; for example, 12 members with a limit of 30 gives "12/30".
        _clanMembersCount.text = _clan.Members.Count + "/" + _clan.MaxMembers;
        _clanName.text = _clan.ColoredTagBrackets + " " + _clan.Name;
    }

    /// <summary>
    /// Сгенерировать список участников.
    /// </summary>
    private void GenerateMemberList()
    {
        // The loop below reads child i for each member, so this call must leave at least
        // Members.Count children under the container.
        GameObjectUtils.SetListElementCount(_clan.Members.Count, _membersContainer, _memberTemplate);

        for (int i = 0; i < _clan.Members.Count; i++)
        {
            ClanMember member = _clan.Members[i];
            Transform child = _membersContainer.GetChild(i);
            ClanMemberUi clanUi = child.GetComponent<ClanMemberUi>();
            clanUi.SetInfo(member);
        }
    }
}
