using CaltaTix.Legion;
using CaltaTix.Legion.UI;
using UnityEngine;

/// <summary>
/// The menu's canvas of system windows. TryShowLevelUpWindow opens the level-up window when a
/// level gained in battle has not been shown yet: the Model stores the first such level, and the
/// window steps through any further ones as it is closed.
/// </summary>
public class SystemUi : MonoBehaviour
{
    [SerializeField] private LevelUpWindow _levelUpWindow;

    public void TryShowLevelUpWindow()
    {
        if (!PlayerPrefs.HasKey(PlayerPreferances.LEVEL_UPDATED_STORAGE_KEY))
        {
            return;
        }
        _levelUpWindow.gameObject.SetActive(true);
        _levelUpWindow.SetData(PlayerPrefs.GetInt(PlayerPreferances.LEVEL_UPDATED_STORAGE_KEY));
    }
}
