/*
 * Sets the icon, title, experience and money texts of one reward entry, and shows or hides its
 * experience and money parts.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardUiElement : MonoBehaviour
{
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private Text _titleText;
    [SerializeField]
    private Text _expText;
    [SerializeField]
    private Text _moneyText;
    [SerializeField]
    private Text _expTitle;
    [SerializeField]
    private Image _moneyImage;

    public void SetIcon(Sprite spriteIcon)
    {
        _icon.sprite = spriteIcon;
    }

    public void SetTitle(string title)
    {
        _titleText.text = title;
    }

    public void SetExp(string exp)
    {
        _expText.text = exp;
    }

    public void SetMoney(string money)
    {
        _moneyText.text = money;
    }

    /// <summary>
    /// Enables or disables the experience value and its title together, so one call shows or hides
    /// both.
    /// </summary>
    public void SetExpState(bool state)
    {
        _expText.enabled = state;
        _expTitle.enabled = state;
    }
    /// <summary>
    /// Same pairing for the money text and its image.
    /// </summary>
    public void SetMoneyState(bool state)
    {
        _moneyText.enabled = state;
        _moneyImage.enabled = state;
    }
}
