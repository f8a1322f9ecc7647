/*
 * Types a Text component's saved content out one character at a time, adding a colored, bold
 * trailing chunk chosen by EffectType while typing. A write sound plays either once per character
 * or in a loop. SaveMessage must run before StartEffect, because the coroutine reads
 * _actualMessage and _fontSize; Start calls it before the optional automatic start. Each character
 * goes through the Message setter, which renders the text via OnCharacterWrited, and when the loop
 * ends the full text is written back without the trailer.
 */
using System.Collections;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Typewrite : MonoBehaviour
{
    #region PUBLIC VARIABLES
    [Header("Effect type")] public TypewriteType EffectType;
    [Header("Input sound")] public TypewritePlaySoundType _playSoundType;

    public AudioClip _startSound;
    public AudioClip _writeSound;

    [Range(0, 0.1f)] [Header("Letter pause time")]
    public float _letterPause = 0.01f;

    public bool _controlSystemCharacterSize = true;

    [Header("Colors")] public Color _systemCharacterColor = Color.red;
    [Header("Settings")] public bool _startEffectOnStart;
    #endregion


    /// <summary>
    /// Holds the trailing chunk drawn after the typed text; GenerateEndCharacters rebuilds it
    /// before each character.
    /// </summary>
    private string _endCharacters = "_";


    #region PRIVATE VARIABLES
    private AudioSource _audio;
    private UnityEngine.UI.Text _textField;
    private int _fontSize;

    /// <summary>
    /// Holds the full text captured by SaveMessage; the typing loop reads it, and the trailer
    /// effects pick characters from it.
    /// </summary>
    private string _actualMessage;

    private string _message;


    /// <summary>
    /// Every assignment re-renders the Text through OnCharacterWrited, including the reset to an
    /// empty string.
    /// </summary>
    private string Message
    {
        get { return _message; }
        set
        {
            _message = value;
            OnCharacterWrited();
        }
    }

    private string _finalMessage;

    private bool _isWriteProcess = false;
    #endregion


    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the index always falls inside
    /// the message. An empty message has no valid index, but TypeText never reaches this for one,
    /// because its loop does not run.
    /// </summary>
    private string RandomCharacter
    {
        get
        {
            var charVariants = "";
            charVariants += _actualMessage[UnityEngine.Random.Range(0, _actualMessage.Count())];
            return charVariants;
        }
    }


    /// <summary>
    /// Reuses an AudioSource already on this object, and adds one only when none is attached.
    /// </summary>
    private AudioSource Audio
    {
        get
        {
            if (_audio == null)
            {
                _audio = GetComponent<AudioSource>();
                if (GetComponent<AudioSource>() == null)
                {
                    _audio = gameObject.AddComponent<AudioSource>();
                }
            }
            return _audio;
        }
    }

    /// <summary>
    /// Caches the Text on first use, and throws when the object has none.
    /// </summary>
    private UnityEngine.UI.Text TextField
    {
        get
        {
            if (_textField == null)
            {
                _textField = GetComponent<UnityEngine.UI.Text>();
            }

            if (_textField == null)
            {
                throw new System.NullReferenceException("No text field, error!");
            }

            return _textField;
        }
    }

    void Start()
    {
        SaveMessage();
        if (_startEffectOnStart)
        {
            StartEffect();
        }
        if (_startSound != null)
        {
            Audio.PlayOneShot(_startSound);
        }
    }

    /// <summary>
    /// WITH_WORDS takes a prefix of the message: for a 10-character message the random value is 0
    /// to 9, and integer division halves it to a prefix length of 0 to 4.
    /// </summary>
    private void GenerateEndCharacters()
    {
        switch (EffectType)
        {
            case TypewriteType.WITH_ARROW:
                {
                    _endCharacters = "_";
                }
                break;
            case TypewriteType.WITH_CHARACTERS:
                {
                    var charVariants = "";
                    charVariants += RandomCharacter;
                    _endCharacters = charVariants;
                }
                break;
            case TypewriteType.WITH_WORDS:
                {
                    var charVariants = "";
                    charVariants += _actualMessage.Substring(0, UnityEngine.Random.Range(0, _actualMessage.Length) / 2);
                    _endCharacters = charVariants;
                }
                break;
        }
    }

    public void SaveMessage()
    {
        _actualMessage = TextField.text;
        _fontSize = TextField.fontSize;
    }

    public void StartEffect()
    {
        ResetEffect();
        StartCoroutine(TypeText());
    }

    private void ResetEffect()
    {
        // Stops any running typing coroutine before clearing, so two runs never write at the same
        // time.
        StopAllCoroutines();
        Message = string.Empty;
        // Clears the display directly, because the Message assignment above can still render a
        // trailer while _isWriteProcess remains set from an interrupted run.
        TextField.text = string.Empty;
        _isWriteProcess = false;
    }

    private void OnCharacterWrited()
    {
        _finalMessage = Message;

        // The trailer is appended only while _isWriteProcess is set, so the final assignment in
        // OnMessageWriteCompleted shows plain text.
        if (_isWriteProcess)
        {
            switch (EffectType)
            {
                case TypewriteType.WITH_ARROW:
                case TypewriteType.WITH_CHARACTERS:
                case TypewriteType.WITH_WORDS:
                    {
                        var colorCode = ColorToHex(_systemCharacterColor);
                        var systemCharacterUnit = "<b><color=#" + colorCode + "> " + _endCharacters + "</color></b>";

                        if (_controlSystemCharacterSize)
                        {
                            // With a font size of 20, the trailer is drawn at size 30; the int
                            // cast truncates, so a font size of 15 gives 22.
                            systemCharacterUnit = "<size=" + (int) (_fontSize*1.5f) + ">" + systemCharacterUnit + "</size>";
                        }

                        _finalMessage += systemCharacterUnit;
                    }
                    break;
            }
        }

        TextField.text = _finalMessage;
        if (_writeSound != null)
        {
            // LOOP mode starts the looping clip once and leaves it running until
            // OnMessageWriteCompleted stops it; any other mode plays a one-shot on every render.
            if (_playSoundType == TypewritePlaySoundType.LOOP)
            {
                if (!Audio.isPlaying)
                {
                    Audio.loop = true;
                    Audio.clip = _writeSound;
                    Audio.Play();
                }
            }
            else
            {
                Audio.PlayOneShot(_writeSound);
            }
        }
    }

    IEnumerator TypeText()
    {
        // _isWriteProcess stays true across the yields, so every render in between gets the
        // trailer.
        _isWriteProcess = true;
        for (int index = 0; index < _actualMessage.ToCharArray().Length; index++)
        {
            char letter = _actualMessage.ToCharArray()[index];
            GenerateEndCharacters();
            Message += letter;
            yield return new WaitForSeconds(_letterPause);
        }
        _isWriteProcess = false;
        OnMessageWriteCompleted();
    }

    private void OnMessageWriteCompleted()
    {
        Message = _actualMessage;
        if (Audio != null)
        {
            if (_playSoundType == TypewritePlaySoundType.LOOP && Audio.isPlaying)
            {
                Audio.Stop();
            }
        }
    }

    /// <summary>
    /// Drops alpha: Color.red becomes Color32 (255, 0, 0) and gives "FF0000", which
    /// OnCharacterWrited places after "#".
    /// </summary>
    public static string ColorToHex(Color32 color)
    {
        var hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return hex;
    }

    /// <summary>
    /// Accepts "RRGGBB" or "RRGGBBAA" after removing any "0x" or "#", with alpha defaulting to 255;
    /// "#00FF0080" gives green with alpha 128. Fewer than six hex digits make Substring throw.
    /// </summary>
    public static Color HexToColor(string hex)
    {
        hex = hex.Replace("0x", string.Empty);
        hex = hex.Replace("#", string.Empty);
        byte alpha = 255;
        byte red = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        byte green = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        byte blue = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
        if (hex.Length == 8)
        {
            alpha = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
        }
        return new Color32(red, green, blue, alpha);
    }
}
