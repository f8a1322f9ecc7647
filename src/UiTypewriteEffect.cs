/*
 * Clears a Text and writes its previous content back one character at a time, waiting letterPause
 * seconds between characters.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UiTypewriteEffect : MonoBehaviour
{
    private AudioSource _audio;
    private AudioSource Audio
    {
        get
        {
            if (_audio == null)
            {
                // Reuses an AudioSource already on this object, and adds one only when none is
                // attached.
                _audio = GetComponent<AudioSource>();
                if (GetComponent<AudioSource>() == null)
                {
                    _audio = gameObject.AddComponent<AudioSource>();
                }
            }
            return _audio;
        }
    }

    private UnityEngine.UI.Text TextField
    {
        get { return GetComponent<UnityEngine.UI.Text>(); }
    }


    public AudioClip sound;

    private string message;

    public float letterPause = 0.005f;
    
    public void StartEffect()
    {
        Debug.LogError("START");
        // The text is captured before the field is cleared, so the Text must hold the full message
        // when StartEffect is called.
        message = TextField.text;
        TextField.text = string.Empty;
        StartCoroutine(TypeText());
    }

    IEnumerator TypeText()
    {

        foreach (char letter in message.ToCharArray())
        {
            // Each step goes through TextField, which calls GetComponent every time instead of
            // caching the result.
            TextField.text += letter;
            
            yield return new WaitForSeconds(letterPause);
        }
    }
}
