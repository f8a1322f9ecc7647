using UnityEngine;

/// <summary>
/// The tab strip of a shop panel; its tabs are set up in the scene. ChestsShopUI only holds a
/// reference to it.
/// </summary>
public class CustomTabs : MonoBehaviour
{
}
