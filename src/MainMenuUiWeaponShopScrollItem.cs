/*
 * Displays one weapon shop entry that pairs an item with its shop offer. SetData stores both and
 * fills the name, icon, durability tint and discount text. UpdateImages recolours the background,
 * text and icon from the weapon status and from the blocked, locked, equipped, unknown and
 * selected flags. A click hands the entry to the shop scroll view's selection method, and the
 * used-status override hides the rank icon and text for used items.
 */
using System;
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUiWeaponShopScrollItem : MainMenuUiScrollViewItem
{
    public Image RankIcon;          //Иконка ранга
    public Text RankText;           //Текст ранга

    private MainMenuUiWeaponShopScrollView _customizationBehaviour;

    public IItem Item { get; private set; }
    public ShopOffer ShopOffer { get; private set; }

    /// <summary>
    /// SetData refreshes the visuals at once; a null item is stored but leaves the current name and
    /// icon unchanged.
    /// </summary>
    public void SetData(IItem item, ShopOffer offer)
    {
        Item = item;
        ShopOffer = offer;
        UpdateData();
    }

    public override void UpdateImages()
    {
        // Icon alpha is 1 when available, 0.75 when blocked with a discount, and 0.3 when blocked
        // without one; a blocked entry therefore needs an offer here.
        Color originalColor = new Color(_icon.color.r, _icon.color.g, _icon.color.b, IsBlocked ? (ShopOffer.Discount > 0 ? .75f : .3f) : 1f);

        switch (Status)
        {
            case WeaponStatus.LEGENDARY:
                _background.color = new Color(.6f, .25f, .6f, 1f);
                _text.color = Color.white;
                break;
            case WeaponStatus.PREMIUM:
                _background.color = new Color(.4f, .3f, .2f, 1);
                _text.color = new Color(1f, .8f, .4f);
                break;
            default:
                _background.color = new Color(.2f, .2f, .2f, 1);
                _text.color = Color.white;
                break;
        }

        // Precedence: selection wins outright; otherwise the equipped green overrides the
        // blocked-and-locked red, which overrides the status colour.
        if (_isSelected)
        {
            _background.color = Color.white;
        }
        else
        {
            if (IsLocked && IsBlocked)
            {
                _background.color = new Color(0.4f, 0.0f, 0.0f);
            }

            if (IsEquiped)
            {
                _background.color = new Color(0.2f, 0.5f, 0.1f);
            }
        }

        // Unknown items become a dark translucent silhouette, replacing the alpha chosen above.
        if (IsUnknown)
        {
            _text.color = Color.white;
            originalColor = new Color(0, 0, 0, .3f);
        }

        // Every background ends at half alpha, whichever colour was chosen.
        _background.color = new Color(_background.color.r, _background.color.g, _background.color.b, 0.5f);
        _icon.color = originalColor;

        _lock.gameObject.SetActive(IsBlocked);
        if (_discountRoot != null)
        {
            // The discount badge shows only for blocked, known items whose offer has a positive
            // discount.
            _discountRoot.gameObject.SetActive(ShopOffer != null && ShopOffer.Discount > 0 && IsBlocked && !IsUnknown);
        }
    }

    private void UpdateData()
    {
        if (this.Item == null)
        {
            return;
        }

        var slot = this.Item.GetSlot();
        // Only these four slots are checked for durability. An owned one at durability 0 turns
        // red, and UpdateImages keeps these RGB values, changing only the alpha unless the item is
        // unknown.
        if (slot == WeaponSlot.Primary || slot == WeaponSlot.Secondary || slot == WeaponSlot.Throwable || slot == WeaponSlot.Melee)
        {
            var weaponTemplate = this.Item.GetWeaponTemplate();
            if (CoreModel.Profile.HaveWeapon(weaponTemplate.Id))
            {
                var profile = CoreModel.Profile.GetWeapon(weaponTemplate.Id);
                _icon.color = profile.Durability.Equals(0) ? Color.red : Color.white;
            }
        }

        // Without a shop icon, the sprite already on the image stays.
        var spr = this.Item.GetShopIcon();
        if (spr != null)
        {
            _icon.sprite = spr;
        }
        this._text.text = this.Item.GetDisplayName();

        if (this.ShopOffer != null)
        {
            // For example, a Discount of 15 shows as -15%.
            _discountText.text = "-" + this.ShopOffer.Discount + "%";
        }

        // Editor-only items are still listed in the editor but marked in red.
        if (Application.isEditor && Item.IsOnlyInEditor())
        {
            _text.text += " <color=red>Disabled</color>";
        }
    }

    public override void OnClick()
    {
        base.OnClick();
        // The scroll view is found on the first click and then cached.
        if (this._customizationBehaviour == null)            //Пытаемся получить контроллер поведения кастомизации
        {
            this._customizationBehaviour = FindObjectOfType<MainMenuUiWeaponShopScrollView>();
        }
        this._customizationBehaviour.SelectScrollViewitem(this);

        var weaponName = Item.GetName();
        LegionAnalytics.LogViewWeapon();
    }

    protected override void UpdateUsedStatus(bool used)
    {
        base.UpdateUsedStatus(used);        //Вызываем обновление статуса использованности оружия
        if (RankIcon != null) RankIcon.gameObject.SetActive(!used);     //Переключаем видимость иконки ранга на противоположное использованию
        if (RankText != null) RankText.gameObject.SetActive(!used);     //Переключаем видимость текста ранга на противоположное использованию
    }
}
