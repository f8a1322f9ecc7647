/// <summary>
/// How Typewrite plays its write sound: one shot per typed character, or one looping clip that
/// stops when the text is complete.
/// </summary>
public enum TypewritePlaySoundType
{
    PER_CHARACTER,
    LOOP
}
