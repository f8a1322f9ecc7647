/*
 * Swaps an Image between an empty and a full sprite. _isFull starts false, so the call in Awake
 * changes nothing and the Image keeps its own sprite until it is first set to full.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomizationButton : MonoBehaviour
{
#pragma warning disable 0649
    [SerializeField] private Sprite _emptySprite;
    [SerializeField] private Sprite _fullSprite;
#pragma warning restore 0649

    private Image _icon;
    private bool _isFull;

    private void Awake()
    {
        _icon = GetComponent<Image>();
        SetFullStatus(false);
    }


    public void SetFullStatus(bool isFull)
    {
        if (_isFull != isFull)
        {
            _icon.sprite = isFull ? _fullSprite : _emptySprite;
            _isFull = isFull;
        }
    }
}
