using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base of a row in a main menu scroll list: icon, name, lock and discount badge, and the flags
/// that decide how the row is drawn. Setting a flag redraws the row through UpdateImages; the
/// equipped flag also goes through UpdateUsedStatus. The row's button calls OnClick.
/// </summary>
public class MainMenuUiScrollViewItem : LegionBehaviour
{
    [SerializeField] protected Image _icon;
    [SerializeField] protected Image _background;
    [SerializeField] protected Text _text;
    [SerializeField] protected Image _lock;
    [SerializeField] protected Transform _discountRoot;
    [SerializeField] protected Text _discountText;
    [SerializeField] protected GameObject _equipedMark;
    [SerializeField] protected Color _defaultColor = new Color(0.2f, 0.2f, 0.2f, 0.5f);
    [SerializeField] protected Color _selectedColor = Color.white;

    protected bool _isSelected;
    private bool _isBlocked;
    private bool _isLocked;
    private bool _isEquiped;
    private bool _isUnknown;
    private WeaponStatus _status;

    public bool IsSelected
    {
        get { return _isSelected; }
        set
        {
            _isSelected = value;
            UpdateImages();
        }
    }

    /// <summary>
    /// Not owned: the row shows its lock.
    /// </summary>
    public bool IsBlocked
    {
        get { return _isBlocked; }
        set
        {
            _isBlocked = value;
            UpdateImages();
        }
    }

    /// <summary>
    /// Not buyable yet, because something it requires is missing.
    /// </summary>
    public bool IsLocked
    {
        get { return _isLocked; }
        set
        {
            _isLocked = value;
            UpdateImages();
        }
    }

    public bool IsEquiped
    {
        get { return _isEquiped; }
        set
        {
            _isEquiped = value;
            UpdateUsedStatus(value);
            UpdateImages();
        }
    }

    /// <summary>
    /// Hidden from the player, as an item above the player's level.
    /// </summary>
    public bool IsUnknown
    {
        get { return _isUnknown; }
        set
        {
            _isUnknown = value;
            UpdateImages();
        }
    }

    public WeaponStatus Status
    {
        get { return _status; }
        set
        {
            _status = value;
            UpdateImages();
        }
    }

    /// <summary>
    /// Background by selection, lock over blocked rows, a dimmed icon for blocked ones; rows
    /// without a background or icon image skip those.
    /// </summary>
    public virtual void UpdateImages()
    {
        if (_background != null)
        {
            _background.color = _isSelected ? _selectedColor : _defaultColor;
        }
        if (_icon != null)
        {
            _icon.color = new Color(_icon.color.r, _icon.color.g, _icon.color.b, IsBlocked ? 0.5f : 1f);
        }
        _lock.gameObject.SetActive(IsBlocked || IsLocked);
        if (_discountRoot != null)
        {
            _discountRoot.gameObject.SetActive(false);
        }
    }

    public virtual void OnClick()
    {
    }

    protected virtual void UpdateUsedStatus(bool used)
    {
        if (_equipedMark != null)
        {
            _equipedMark.SetActive(used);
        }
    }
}
