/*
 * Drives a count badge whose root is toggled by whether the count is positive and whose label text
 * updates only on change.
 */
using CaltaTix.Legion;
using UnityEngine;
using UnityEngine.UI;

public class NotifyComponent : MonoBehaviour
{

    [SerializeField] private Text _countText;
    [SerializeField] private GameObject _rootObject;

    /// <summary>
    /// Starts at -1 so that a first call with zero still writes the text.
    /// </summary>
    private int _cachedCount = -1;

    public void SetCount(int count)
    {
        _rootObject.SetActiveFast(count > 0);
        if (_cachedCount == count)
        {
            return;
        }
        _cachedCount = count;

        _countText.text = count.ToString();
    }
}
