/// <summary>
/// The trailing marker Typewrite draws while it types: an underscore, a random character, or a
/// random piece of the message.
/// </summary>
public enum TypewriteType
{
    WITH_ARROW,
    WITH_CHARACTERS,
    WITH_WORDS
}
