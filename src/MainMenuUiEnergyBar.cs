/*
 * Holds energy bar UI references and caches the fill image's original colour in Awake. The
 * PlayerEnergy setter fires the "OnEnergyRecived" animator trigger only when the stored value
 * actually changes. Update returns early while data is loading, and OnResetButton has no body.
 */
using UnityEngine;
using UnityEngine.UI;
using CaltaTix.Legion;
using I2.Loc;

public class MainMenuUiEnergyBar : LegionBehaviour
{
    public const float MEDIUM_ENERGY = 0.5f;
    public const float MINIMUM_ENERGY = 0.3f;

    public Animator AnimationController;

    public Text PlayerEnergyText;
    public Text PlayerRateText;

    public Image PlayerFillRectImage;

    public Slider PlayerEnergySlider;

    int _playerEnergy;
    int PlayerEnergy
    {
        get
        {
            return _playerEnergy;
        }
        set
        {
            // Assigning the same value again returns here, so the trigger does not replay.
            if (_playerEnergy == value)
            {
                return;
            }

            _playerEnergy = value;

            OnPlayerEnergyProcentChange(_playerEnergy);
        }
    }

    Color _defaultFillRectColor = Color.white;
    void Awake()
    {
        _defaultFillRectColor = PlayerFillRectImage.color;
    }

    void OnPlayerEnergyProcentChange(int newProcent)
    {
        if (AnimationController != null)
        {
            AnimationController.SetTrigger("OnEnergyRecived");
        }
    }

    void Update()
    {
        if (!CoreModel.IsDataLoadComplete)
        {
            return;
        }
    }

    public void OnResetButton()
    {
    }
}
