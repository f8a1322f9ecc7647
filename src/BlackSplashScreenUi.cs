using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The full-screen black image that ScreenFade fades; it is hidden while fully clear so it does
/// not block touches.
/// </summary>
public class BlackSplashScreenUi : MonoBehaviour
{
    [SerializeField]
    private Image _image;

    private Image SplashImage
    {
        get
        {
            if (_image == null)
            {
                _image = GetComponent<Image>();
            }
            return _image;
        }
    }

    public void SetAlpha(float alpha)
    {
        Image image = SplashImage;
        if (image == null)
        {
            return;
        }
        Color color = image.color;
        color.a = alpha;
        image.color = color;
        image.enabled = alpha > 0f;
    }
}
