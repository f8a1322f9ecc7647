/*
 * Opens a browser page whose address is a fixed base, the current I2 language code and this
 * button's document path.
 */
using UnityEngine;


namespace CaltaTix.Legion
{
    public class LocalizedLinkButton : MonoBehaviour
    {
        private static string DOMAIN = "http://www.game-site.example/";
        public string _documentPath;

        public void OnClick()
        {
            string currentLanguage = I2.Loc.LocalizationManager.CurrentLanguageCode;
            // Nothing is inserted between the language code and _documentPath, so the path must
            // supply any separator.
            string url = DOMAIN + currentLanguage + _documentPath;
            Application.OpenURL(url);
        }
    }
}
