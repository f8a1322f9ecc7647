/*
 * Fades a flashbang overlay. SetEffect sets an intensity of up to 2, and Update lowers it by 0.3
 * per second. The overlay alpha is the intensity clamped to 0 to 1, so the overlay stays fully
 * opaque until the intensity drops below 1. The overlay GameObject is turned off once the alpha
 * reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerUiFlashbangEffect : MonoBehaviour
{
    public Image FlashbangEffect;

    private float DirtnessTime;

    private float DirtnessTimeMax = 2f;

    void Start()
    {
        this.UpdateFlashbang();

    }

    void OnEnable()
    {
        UpdateFlashbang();
    }

    void OnDisable()
    {
        UpdateFlashbang();
    }

    void Update()
    {
        // Stops updating once the intensity is spent and the overlay is hidden. Starting from 2,
        // the overlay stays fully opaque for about 3.3 s and then fades for about 3.3 s more.
        if (this.DirtnessTime <= 0f && !FlashbangEffect.gameObject.activeSelf)
        {
            return;
        }

        this.DirtnessTime -= 0.3f * Time.deltaTime;
        this.UpdateFlashbang();
    }

    void UpdateFlashbang()
    {
        var clampTime = Mathf.Clamp(this.DirtnessTime, 0, 1);

        this.FlashbangEffect.color = new Color(
            this.FlashbangEffect.color.r, this.FlashbangEffect.color.g, this.FlashbangEffect.color.b,
            clampTime);

        var shouldActive = clampTime > 0;
        if (FlashbangEffect.gameObject.activeSelf != shouldActive)
        {
            FlashbangEffect.gameObject.SetActive(shouldActive);
        }

    }

    public void SetEffect(float effect)
    {
        this.DirtnessTime = Mathf.Clamp(effect, 0, this.DirtnessTimeMax);
    }

    public void ClearEffect()
    {
        this.SetEffect(0f);
        this.UpdateFlashbang();
    }
}
