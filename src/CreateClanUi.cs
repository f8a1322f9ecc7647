/*
 * Runs the create-clan form. It shows the creation price unless CoreModel says a clan can be
 * created now. On submit it filters the name and tag and asks for confirmation. Once confirmed, it
 * either creates the clan directly or buys the clan offer first and creates it on purchase
 * success. Results come back as message boxes, and success leads to the clan info tab.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using CaltaTix.Legion;
using CaltaTix.Legion.UI;
using CaltaTix.Legion.Dom;

public class CreateClanUi : LegionBehaviour
{
#pragma warning disable 0649
    [SerializeField] private InputField _clanName;
    [SerializeField] private InputField _clanTag;
    [SerializeField] private Text _goldCost;
    [SerializeField] private Text _silverCost;
    [SerializeField] private TabPanel _tabPanel;
#pragma warning restore 0649

    private ClanManager _clanManager;
    private MainMenuUiMessageBox _message;

    private void Awake()
    {
        _clanManager = FindObjectOfType<ClanManager>();
        _message = FindObjectOfType<MainMenuUiMessageBox>();
        CoreModel.DataUpdated += OnDataUpdated;
    }

    private void OnDataUpdated()
    {
        DetermineCostAndCurrency();
    }

    private void Start()
    {
        DetermineCostAndCurrency();
    }

    private void DetermineCostAndCurrency()
    {
        // Every cost element is hidden first so that a leftover from an earlier update cannot stay
        // visible.
        _goldCost.gameObject.SetActive(false);
        _silverCost.gameObject.SetActive(false);
        _silverCost.transform.parent.gameObject.SetActive(false);

        // When creation is already allowed, all cost elements stay hidden.
        if (CoreModel.CanCreateClan())
        {
            return;
        }

        // Hard and Pvp prices go into the gold text; any other currency goes into the silver text.
        // Either way the silver text's parent is shown.
        switch (_clanManager.Offer.Currency)
        {
            case ShopCurrency.Hard:
            case ShopCurrency.Pvp:
                _goldCost.text = _clanManager.Offer.Price.ToString();
                _goldCost.gameObject.SetActive(true);
                break;
            default:
                _silverCost.text = _clanManager.Offer.Price.ToString();
                _silverCost.gameObject.SetActive(true);
                break;
        }
        _silverCost.transform.parent.gameObject.SetActive(true);
    }

    /// <summary>
    /// Removes all spaces and angle brackets and writes the result back to the field, so " &lt;AB
    /// C&gt;" becomes "ABC".
    /// </summary>
    private string GetFilteredTag()
    {
        string tag = _clanTag.text.Replace(" ", string.Empty).Replace("<", string.Empty).Replace(">", string.Empty);
        _clanTag.text = tag;
        return tag;
    }

    /// <summary>
    /// The name is only trimmed at its ends; inner spaces are kept.
    /// </summary>
    private string GetFilteredName()
    {
        string name = _clanName.text.Trim();
        _clanName.text = name;
        return name;
    }

    private void CreateClan()
    {
        // The fields are filtered again here, so the values sent are whatever the fields hold at
        // confirm time.
        _clanManager.CreateClan(GetFilteredName(), GetFilteredTag(), OnSuccessCreateClan, OnFailCreateClan);
    }

    private void OnFailCreateClan()
    {
        _message.ShowMessageBox(ScriptLocalization.Get("Error"), ScriptLocalization.Get("Clans/FailCreateClanMessage"), MainMenuUiMessageBoxType.Message);
    }

    private void OnSuccessCreateClan()
    {
        _message.ShowMessageBox(ScriptLocalization.Get("Success"), ScriptLocalization.Get("Clans/SuccessCreateClanDesc"), MainMenuUiMessageBoxType.Message, OnSuccessCreateClickOkay);
    }

    private void OnSuccessCreateClickOkay()
    {
        _tabPanel.OpenTab(ClansUi.TAB_CLAN_INFO);
    }

    public void OnClickCreateClan()
    {
        string name = GetFilteredName();
        string tag = GetFilteredTag();

        // The check runs on the filtered text, so a field holding only spaces counts as empty.
        if (name.Length == 0 || tag.Length == 0)
        {
            _message.ShowMessageBox(ScriptLocalization.Get("Warning"), ScriptLocalization.Get("Clans/NeedFillTagAndNameFields"), MainMenuUiMessageBoxType.Message);
            return;
        }

        if (CoreModel.CanCreateClan())
        {
            _message.ShowMessageBox(ScriptLocalization.Get("Warning"), ScriptLocalization.Get("Clans/YouRealyWantToCreateClan"), MainMenuUiMessageBoxType.MessageChoose, OnMessageClickOkay);
        }
        else
        {
            // Only Hard uses the gold word; every other currency uses the soft word.
            _message.ShowMessageBox(ScriptLocalization.Get("Warning"), string.Format(ScriptLocalization.Get("BuyRequest"), ScriptLocalization.Get("Clans/Clan"), _clanManager.Offer.Price, ScriptLocalization.Get(_clanManager.Offer.Currency == ShopCurrency.Hard ? "GoldDeclension" : "SoftDeclension")), MainMenuUiMessageBoxType.MessageChoose, OnMessageClickOkay);
        }
    }

    private void OnMessageClickOkay()
    {
        // CanCreateClan is checked again when the user confirms, not reused from when the dialog
        // opened.
        if (CoreModel.CanCreateClan())
        {
            CreateClan();
        }
        else
        {
            // A successful purchase goes to OnClanBuySuccess, which creates the clan.
            _clanManager.BuyClanRequest(OnClanBuySuccess, null);
        }
    }

    private void OnClanBuySuccess(ShopOffer shopOffer)
    {
        CreateClan();
    }
    /// <summary>
    /// Removes the DataUpdated handler added in Awake.
    /// </summary>
    private void OnDestroy()
    {
        CoreModel.DataUpdated -= OnDataUpdated;
    }
}
