/*
 * Scroll list entry that holds either a gadget or a camouflage template and shows its icon and
 * name. Clicks are forwarded to the customization scroll view so the choice is applied.
 */
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiWeaponCustomizationScrollViewItem : MainMenuUiScrollViewItem
{
    public ShopOffer ShopOffer;

    private GadgetTemplate _gadget;
    private CamouflageTemplate _camouflage;

    private MainMenuUiWeaponCustomizationScrollView _customizationBehaviour;

    /// <summary>
    /// Setting a gadget refreshes the icon and label. In the editor the GameObject is also renamed
    /// after the gadget.
    /// </summary>
    public GadgetTemplate Gadget
    {
        get
        {
            return _gadget;
        }

        set
        {
            _gadget = value;
            UpdateIcons();

            if (Application.isEditor && _gadget != null)
            {
                name = _gadget.Name;
            }
        }
    }

    public CamouflageTemplate Camouflage
    {
        get
        {
            return _camouflage;
        }
        set
        {
            _camouflage = value;
            UpdateIcons();

            if (Application.isEditor && _camouflage != null)
            {
                name = _camouflage.Name;
            }
        }
    }

    /// <summary>
    /// When both templates are set, the gadget's sprite and name win because they are applied last.
    /// With neither set, the icon and label are cleared. Each call creates a new Sprite for a
    /// camouflage.
    /// </summary>
    private void UpdateIcons()
    {
        Sprite sprite = null;
        string name = string.Empty;

        if (Camouflage != null)
        {
            var texture = Camouflage.Texture;
            // Default camouflages use the whole texture and all others only the bottom half, so a
            // 512x512 texture gives a 512x256 rect from the origin.
            var textureRect = new Rect(0, 0, texture.width, Camouflage.IsDefault ? texture.height : texture.height / 2f);

            sprite = Sprite.Create(texture, textureRect, new Vector2(0, 0), 0.01f);

            name = Camouflage.Name;
        }

        if (Gadget != null)
        {
            sprite = Gadget.ViewSettings.Sprite;
            name = Gadget.Name;
        }

        _icon.sprite = sprite;
        _text.text = name;
    }

    public override void OnClick()
    {
        base.OnClick();

        if (_customizationBehaviour == null)
        {
            _customizationBehaviour = FindObjectOfType<MainMenuUiWeaponCustomizationScrollView>();
        }
        _customizationBehaviour.SelectScrollViewitem(this);
    }
}
