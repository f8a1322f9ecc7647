using I2.Loc;
using UnityEngine;

/// <summary>
/// The scene's tips for loading and pause screens: localization terms, one picked at random on
/// each call and never the same one twice in a row.
/// </summary>
public class AdviceBehaviour : MonoBehaviour
{
    [SerializeField]
    private string[] _adviceTerms = new string[0];

    private int _lastAdvice = -1;

    /// <summary>
    /// A random tip in the current language; empty when the scene has none.
    /// </summary>
    public string GetRandomAdvice()
    {
        if (_adviceTerms.Length == 0)
        {
            return string.Empty;
        }

        int advice = Random.Range(0, _adviceTerms.Length);
        if (advice == _lastAdvice)
        {
            advice = (advice + 1) % _adviceTerms.Length;
        }
        _lastAdvice = advice;
        return ScriptLocalization.Get(_adviceTerms[advice]);
    }
}
