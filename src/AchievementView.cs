/*
 * Holds references to the widgets of the achievement detail view.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementView : MonoBehaviour
{
    public Text Title;
    public Text Description;
    public Slider ProgressSlider;
    public Text ProgressText;
    public Image Icon;
}
