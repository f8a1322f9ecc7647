using System.Text;

/// <summary>
/// A reusable text buffer for labels that change every frame: Clear and Append work on one
/// StringBuilder, and numbers are written digit by digit, so building the text boxes nothing.
/// </summary>
public class LeaklessString
{
    private readonly StringBuilder _builder;

    public LeaklessString() : this(16)
    {
    }

    public LeaklessString(int capacity)
    {
        _builder = new StringBuilder(capacity);
    }

    public LeaklessString Clear()
    {
        _builder.Length = 0;
        return this;
    }

    public LeaklessString Append(string value)
    {
        _builder.Append(value);
        return this;
    }

    public LeaklessString Append(char value)
    {
        _builder.Append(value);
        return this;
    }

    public LeaklessString Append(int value)
    {
        return Append(value, 0);
    }

    /// <summary>
    /// Writes the number padded with leading zeros to at least minDigits digits: 5 with 2 gives
    /// "05", -5 with 2 gives "-05", 123 with 2 gives "123".
    /// </summary>
    public LeaklessString Append(int value, int minDigits)
    {
        long number = value;
        if (number < 0)
        {
            _builder.Append('-');
            number = -number;
        }
        int digits = 1;
        for (long rest = number / 10; rest > 0; rest /= 10)
        {
            digits++;
        }
        for (int i = digits; i < minDigits; i++)
        {
            _builder.Append('0');
        }
        int start = _builder.Length;
        _builder.Length += digits;
        for (int i = start + digits - 1; i >= start; i--)
        {
            _builder[i] = (char)('0' + (int)(number % 10));
            number /= 10;
        }
        return this;
    }

    public static LeaklessString operator +(LeaklessString text, string value)
    {
        return text.Append(value);
    }

    public override string ToString()
    {
        return _builder.ToString();
    }
}
