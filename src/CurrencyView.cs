/*
 * Serializable display data, made up of a name, icons and a colour, for one shop currency.
 */
using UnityEngine;

[System.Serializable]
public class CurrencyView
{
    public string _name;
    public CaltaTix.Legion.Dom.ShopCurrency _currency;
    public Sprite _icon;
    public Sprite _rewardIcon;
    public Color _color = Color.white;
}
