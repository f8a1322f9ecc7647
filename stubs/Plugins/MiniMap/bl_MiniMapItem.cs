// Stand-in for the bl_ mini map plug-in: a map item holding the settings the code gives it.
using UnityEngine;

public class bl_MiniMapItem : MonoBehaviour
{
    public bool isInteractable = true;
    public string InfoItem = string.Empty;
    public float Size = 20;
    public float OffScreenSize = 10;
    public Transform Target;
    public GameObject GraphicPrefab;
    public Sprite Icon;
    public bool IsUseLevelIndicators;
    public bool IsEnabled = true;

    private Color _color = Color.white;

    public void SetIcon(Sprite icon)
    {
        Icon = icon;
    }

    public void SetColor(Color color)
    {
        _color = color;
    }
}
