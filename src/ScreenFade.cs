/*
 * Screen fader driven through the static FadeIn and FadeOut calls, which create a Fader object
 * when none exists and otherwise retarget the existing one. Each Update steps _alpha by speed
 * times frame time toward 1 for FadeIn (to black) or toward 0 for FadeOut. The result is written
 * to a BlackSplashScreenUi, which is looked up lazily and searched for again while none exists.
 */
using UnityEngine;
using CaltaTix.Legion;
using UnityEngine.SocialPlatforms;

public class ScreenFade : MonoBehaviour
{
    private bool _fadeIn = false;
    private bool _fadeOut = false;
    private float _alpha = 1f;
    /// <summary>
    /// Static and shared, so the last FadeIn or FadeOut call sets the speed; at 1.5, a full fade
    /// takes about 0.67 seconds.
    /// </summary>
    private static float _fadeSpeed = 1.5f;
    private Texture2D _texture = null;
    private static ScreenFade _instance;
    private BlackSplashScreenUi _blackSplash;

    private BlackSplashScreenUi BlackSplash
    {
        get
        {
            if(_blackSplash == null)
            {
                _blackSplash = FindObjectOfType<BlackSplashScreenUi>();
            }
            return _blackSplash;
        }
    }

    void Awake()
    {
        UpdateAlpha();
    }

    void Update()
    {
	    if(_fadeIn)
            FadeToBlack();
        if (_fadeOut)
            FadeToClear();

        UpdateAlpha();
    }

    private void UpdateAlpha()
    {
        BlackSplashScreenUi biggerScreen = BlackSplash;
        if (biggerScreen == null)
        {
            return;
        }
        biggerScreen.SetAlpha(_alpha);
    }

    private void FadeToClear()
    {
        _alpha -= _fadeSpeed * Time.deltaTime;
	    _alpha = Mathf.Clamp01(_alpha);

	    // Snaps to the end value once within 0.01 of it and stops the fade, so the alpha ends at
	    // exactly 0 or 1.
	    if(_alpha <= 0.01f)
	    {
		    _alpha = 0f;
		    _fadeOut = false;
	    }
    }

    private void FadeToBlack()
    {
        _alpha += _fadeSpeed * Time.deltaTime;
        _alpha = Mathf.Clamp01(_alpha);

        if (_alpha >= 0.99f)
        {
            _alpha = 1f;
            _fadeIn = false;
        }
    }

    public static void FadeIn(float speed = 1.5f)
    {
        _fadeSpeed = speed;
        CreateGameObject(true, false);
    }

    public static void FadeOut(float speed = 1.5f)
    {
        _fadeSpeed = speed;
        CreateGameObject(false, true);
    }

    private static void CreateGameObject(bool fadeIn, bool fadeOut)
    {
        if (_instance == null)
        {
            GameObject fader = new GameObject("Fader");
            ScreenFade gameObjectStays = fader.AddComponent<ScreenFade>();
            gameObjectStays._fadeIn = fadeIn;
            gameObjectStays._fadeOut = fadeOut;
            // Each call restarts from the opposite end, so an unfinished fade jumps back instead
            // of continuing from its current alpha.
            gameObjectStays._alpha = fadeIn ? 0 : 1;
            _instance = gameObjectStays;
        }
        else
        {
            _instance._fadeIn = fadeIn;
            _instance._fadeOut = fadeOut;
            _instance._alpha = fadeIn ? 0 : 1;
        }
    }
}
