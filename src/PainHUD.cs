using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Red pain overlay of the local player. Each hit raises the pain by damage / 100 (up to 1); the
/// pain fades by FadePerSecond. Death and respawn clear it.
/// </summary>
public class PainHUD : MonoBehaviour
{
    public float FadePerSecond = 0.5f;

    [SerializeField]
    private Image _painOverlay;

    private float _pain;

    private void Update()
    {
        if (_pain > 0f)
        {
            SetPain(_pain - FadePerSecond * Time.deltaTime);
        }
    }

    public void OnDamageTaken(Transform sender, int damage)
    {
        SetPain(_pain + damage / 100f);
    }

    public void OnDeath()
    {
        SetPain(0f);
    }

    public void OnRespawn()
    {
        SetPain(0f);
    }

    private void SetPain(float pain)
    {
        _pain = Mathf.Clamp01(pain);
        if (_painOverlay != null)
        {
            Color color = _painOverlay.color;
            color.a = _pain;
            _painOverlay.color = color;
        }
    }
}
