/*
 * Shows one game-mode button on the multiplayer panel that unlocks by player level. Start reads
 * the level required for its room type. Update then re-checks the profile level every frame,
 * toggling the lock image and requirement label and greying the main image. Select either reports
 * the widget to the panel and marks it selected, or shows a message box with the required level.
 * Setting IsSelected drives the glow, the animator flag and the title colour.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using CaltaTix.Legion.Quark;
using CaltaTix.Legion;

public class UiMultiplayerGameWidget : LegionBehaviour
{
    public QuarkRoomType _roomType;
    public Text _levelRequirementLabel;
    public Image _mainImage;
    public GameObject _lockImage;
    public string _matchType = "Death Match";
    public Text _matchNamteText;
    public Text _matchDescriptionText;
    public Image _glowImage;
    public Color _disabledColor = Color.grey;

    private MainMenuUiMultiplayerPanelBehaviour _menuUiMultiplayerPanelBehaviour;
    private Button _button;
    private Animator _animator;
    private int _levelRequirement;
    /// <summary>
    /// This is the main image colour captured in Awake, restored whenever the requirement is met.
    /// </summary>
    private Color _defaultColor;

    public bool IsSelected
    {
        get { return isSelected; }
        // Every assignment re-applies the visuals, even when the value does not change.
        set { isSelected = value; OnSelectChange(); }
    }

    private bool isSelected;

    private void Awake()
    {
        _menuUiMultiplayerPanelBehaviour = FindObjectOfType<MainMenuUiMultiplayerPanelBehaviour>();
        _button = GetComponent<Button>();
        _animator = GetComponent<Animator>();
        _defaultColor = _mainImage.color;
    }

    private void Start()
    {
        // Until Start runs the requirement is 0, so any profile level of 0 or more counts as
        // fulfilled.
        _levelRequirement = CoreModel.StaticGameData.GetLevelRequirementOf(_roomType);
    }

    private void Update()
    {
        bool requirementFulfilled = IsRequirementFulfilled();
        _lockImage.SetActive(!requirementFulfilled);
        _levelRequirementLabel.gameObject.SetActive(!requirementFulfilled);
        if (!requirementFulfilled)
        {
            _levelRequirementLabel.text = _levelRequirement.ToString();
        }
        _mainImage.color = requirementFulfilled ? _defaultColor : _disabledColor;
    }

    public QuarkRoomType RoomType { get {return _roomType;} }

    public void Select()
    {
        if (IsRequirementFulfilled())
        {
            _menuUiMultiplayerPanelBehaviour.OnSelectWidget(this);
            IsSelected = true;
        }
        else
        {
            MainMenuUiMessageBox messageBox = FindObjectOfType<MainMenuUiMessageBox>();

            // The localized format string receives the required level as argument 0.
            string text = string.Format(ScriptLocalization.Get("game_mode_requires_level"), _levelRequirement) ;
            messageBox.ShowMessageBox(ScriptLocalization.Get("Required Level"), text, MainMenuUiMessageBoxType.Message, null);
        }
    }

    public bool IsRequirementFulfilled()
    {
        int level = CoreModel.Profile.Level;
        // An equal level is enough: a requirement of 5 is met at level 5.
        return level >= _levelRequirement;
    }

    public void Deselect()
    {
        IsSelected = false;
    }

    public void OnSelectChange()
    {
        _glowImage.gameObject.SetActive(IsSelected);
        _animator.SetBool("Selected", IsSelected);
        _matchNamteText.color = IsSelected ? Color.white : new Color(0.3f, 0.3f, 0.3f);
    }
}
