/*
 * Shows the local player's health and armor from the battle state each frame. Health from 0 to 100
 * maps to a 0 to 1 ratio that drives a fast slider and a slower red trailing slider. The color is
 * green for about one second after healing, red at or below 30 percent, and white otherwise.
 * Damage or healing makes the bar fully visible; after 3 seconds without either, it fades at one
 * alpha unit per second. Start and respawn reset both sliders to full and hide the bar.
 */
using CaltaTix.Legion;
using CaltaTix.Legion.UI;
using UnityEngine;
using UnityEngine.UI;

public class PlayerHealthBar : LegionBehaviour {
    private const float HEALTH_WARNING_LIMIT = 0.3f;
    private const int HEALTH_MAX = 100;

    public CanvasGroup _healthBarGroup;

    public Slider _healtBarSlider;

    public Slider _healtBarRedSlider;

    public Text _healthText;

    public Image _sliderImage;

    public Text _armorText;

    public Image _armorImage;

    private float _sliderAlphaSmoothRef = 1f;

    private float _sliderRedAlphaSmoothRef = 1f;

    private float _sliderAlpha;

    private int _health;

    private float _lastDamageTime;

    private float _healingTime;

    private LeaklessString _healthString;
    private LeaklessString _ammoString;

    private float SliderAlpha {
        get { return _sliderAlpha; }
        set {
            // Clamped so the per-frame subtraction stops at 0 and the group alpha stays within 0
            // to 1.
            _sliderAlpha = Mathf.Clamp(value, 0f, 1f);
            _healthBarGroup.alpha = _sliderAlpha;
        }
    }



    void Start() {
        _healthString = new LeaklessString(4);
        _ammoString = new LeaklessString(4);
        Reset();
    }

    public void OnHealing() {
        TriggerAlpha();
        _healingTime = 1f;
    }

    public void OnDamageRecived() {
        TriggerAlpha();
    }

    private void TriggerAlpha() {
        _lastDamageTime = Time.time;
        SliderAlpha = 1f;
    }

    public void OnRespawn() {
        Reset();
    }

    private void Reset() {
        ResetSliders();
        _lastDamageTime = -1f;
        SliderAlpha = 0f;
    }

    private void ResetSliders() {
        _healtBarSlider.value = 1f;
        _healtBarRedSlider.value = 1f;
        _sliderAlphaSmoothRef = 1f;
        _sliderRedAlphaSmoothRef = 1f;
    }

    // Update is called once per frame
    void Update() {
        _health = CoreModel.PlayerBattleState.Health;

        UpdateSlider();

        // The bar holds full alpha for 3 seconds after the last damage or heal, then takes about
        // one second to fade out.
        if (Time.time - _lastDamageTime < 3f) {
            return;
        }
        SliderAlpha -= Time.deltaTime;
    }


    private void UpdateSlider() {
        var healthRatio = 0.01f * _health;
        // Both sliders chase the same target; the 0.1 and 1 second smooth times make the red one
        // lag behind, which shows recent loss.
        _healtBarSlider.value = Mathf.SmoothDamp(_healtBarSlider.value, healthRatio, ref _sliderAlphaSmoothRef, 0.1f);
        _healtBarRedSlider.value = Mathf.SmoothDamp(_healtBarRedSlider.value, healthRatio, ref _sliderRedAlphaSmoothRef, 1f);

        var healthTextColor = Color.white;
        if (_healingTime > 0f) {
            healthTextColor = Color.green;
        }
        else {
            // Health 30 gives exactly 0.3, which is not above the limit, so it shows red.
            healthTextColor = healthRatio > HEALTH_WARNING_LIMIT ? Color.white : Color.red;
        }
        _sliderImage.color = healthTextColor;
        _healthText.color = healthTextColor;

        _healthText.text = _healthString.Clear().Append(_health, 0).ToString();

        bool hasArmor = CoreModel.PlayerBattleState.Armor > 0;
        _armorImage.gameObject.SetActive(hasArmor);
        _armorText.gameObject.SetActive(hasArmor);

        if (_healingTime > 0f) {
            _healingTime -= Time.deltaTime;
        }

        if (hasArmor) {
            var armor = CoreModel.PlayerBattleState.Armor;
            _armorText.text = _ammoString.Clear().Append(armor, 0).ToString();
        }
    }
}
