/*
 * Fills one item-pack row: a title localized under the "Packs/" key prefix, and the price of the
 * matching shop offer. The cost text is left empty when there is no offer.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.Dom;
using UnityEngine;
using UnityEngine.UI;

public class ItemPackElementUi : LegionBehaviour
{
#pragma warning disable 0649
    [SerializeField] private Text _titleText;
    [SerializeField] private Text _costText;
    [SerializeField] private Image _packImage;
#pragma warning restore 0649

    private ItemPack _itemPack;
    private ShopOffer _offer;

    public void SetData(ItemPack itemPack)
    {
        _itemPack = itemPack;
        _offer = CoreModel.Shop.GetItemPackOffer(itemPack.Key);
        _titleText.text = I2.Loc.ScriptLocalization.Get("Packs/" + itemPack.Name);
        _costText.text = _offer != null ? _offer.Price.ToString() : string.Empty;
    }
}
