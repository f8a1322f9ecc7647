// Stand-in for the SimpleJSON plug-in: the reader behind JSONNode.Parse (strict JSON text).
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Reads one JSON value (object, array, string, number, true, false, null) with optional
    /// white space around it. Anything else throws FormatException naming the position.
    /// </summary>
    internal sealed class JSONParser
    {
        private readonly string m_Text;
        private int m_Pos;

        private JSONParser(string text)
        {
            m_Text = text;
        }

        public static JSONNode Parse(string text)
        {
            if (text == null)
                throw new ArgumentNullException("aJSON");
            var parser = new JSONParser(text);
            parser.SkipWhiteSpace();
            var node = parser.ReadValue();
            parser.SkipWhiteSpace();
            if (parser.m_Pos < text.Length)
                throw parser.Error("unexpected text after the value");
            return node;
        }

        private FormatException Error(string message)
        {
            return new FormatException("JSON parse error at position " + m_Pos + ": " + message);
        }

        private void SkipWhiteSpace()
        {
            while (m_Pos < m_Text.Length)
            {
                char c = m_Text[m_Pos];
                if (c != ' ' && c != '\t' && c != '\n' && c != '\r')
                    break;
                m_Pos++;
            }
        }

        private JSONNode ReadValue()
        {
            if (m_Pos >= m_Text.Length)
                throw Error("a value was expected");
            char c = m_Text[m_Pos];
            if (c == '{')
                return ReadObject();
            if (c == '[')
                return ReadArray();
            if (c == '"')
                return new JSONData(ReadString());
            return ReadToken();
        }

        private JSONClass ReadObject()
        {
            var obj = new JSONClass();
            m_Pos++;
            SkipWhiteSpace();
            if (m_Pos < m_Text.Length && m_Text[m_Pos] == '}')
            {
                m_Pos++;
                return obj;
            }
            while (true)
            {
                SkipWhiteSpace();
                if (m_Pos >= m_Text.Length || m_Text[m_Pos] != '"')
                    throw Error("a quoted key was expected");
                var key = ReadString();
                SkipWhiteSpace();
                Expect(':');
                SkipWhiteSpace();
                obj.Add(key, ReadValue());
                SkipWhiteSpace();
                if (m_Pos < m_Text.Length && m_Text[m_Pos] == ',')
                {
                    m_Pos++;
                    continue;
                }
                Expect('}');
                return obj;
            }
        }

        private JSONArray ReadArray()
        {
            var array = new JSONArray();
            m_Pos++;
            SkipWhiteSpace();
            if (m_Pos < m_Text.Length && m_Text[m_Pos] == ']')
            {
                m_Pos++;
                return array;
            }
            while (true)
            {
                SkipWhiteSpace();
                array.Add(ReadValue());
                SkipWhiteSpace();
                if (m_Pos < m_Text.Length && m_Text[m_Pos] == ',')
                {
                    m_Pos++;
                    continue;
                }
                Expect(']');
                return array;
            }
        }

        private void Expect(char c)
        {
            if (m_Pos >= m_Text.Length || m_Text[m_Pos] != c)
                throw Error("'" + c + "' was expected");
            m_Pos++;
        }

        private string ReadString()
        {
            m_Pos++; // opening quote
            var builder = new StringBuilder();
            while (true)
            {
                if (m_Pos >= m_Text.Length)
                    throw Error("unterminated string");
                char c = m_Text[m_Pos++];
                if (c == '"')
                    return builder.ToString();
                if (c != '\\')
                {
                    // A raw control character inside a string throws here; SimpleJSON's parser
                    // keeps it as text.
                    if (c < ' ')
                        throw Error("control character in string");
                    builder.Append(c);
                    continue;
                }
                if (m_Pos >= m_Text.Length)
                    throw Error("unterminated escape");
                char e = m_Text[m_Pos++];
                switch (e)
                {
                    case '"': builder.Append('"'); break;
                    case '\\': builder.Append('\\'); break;
                    case '/': builder.Append('/'); break;
                    case 'b': builder.Append('\b'); break;
                    case 'f': builder.Append('\f'); break;
                    case 'n': builder.Append('\n'); break;
                    case 'r': builder.Append('\r'); break;
                    case 't': builder.Append('\t'); break;
                    case 'u':
                        int code;
                        if (m_Pos + 4 > m_Text.Length ||
                            !int.TryParse(m_Text.Substring(m_Pos, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
                            throw Error("bad \\u escape");
                        builder.Append((char)code);
                        m_Pos += 4;
                        break;
                    // An unknown escape throws here; SimpleJSON's parser appends the escaped
                    // character as it stands.
                    default:
                        throw Error("bad escape '\\" + e + "'");
                }
            }
        }

        /// <summary>
        /// Only true, false, null and numbers that match the JSON grammar are taken as bare tokens
        /// here, and anything else throws FormatException. SimpleJSON's parser is lenient and keeps
        /// an unquoted token such as abc as a text value.
        /// </summary>
        private JSONData ReadToken()
        {
            int start = m_Pos;
            while (m_Pos < m_Text.Length)
            {
                char c = m_Text[m_Pos];
                if (c == ',' || c == '}' || c == ']' || c == ' ' || c == '\t' || c == '\n' || c == '\r')
                    break;
                m_Pos++;
            }
            var token = m_Text.Substring(start, m_Pos - start);
            if (token == "true" || token == "false" || token == "null" || IsNumber(token))
                return JSONData.FromToken(token);
            m_Pos = start;
            throw Error("unexpected '" + (token.Length > 0 ? token : m_Text[start].ToString()) + "'");
        }

        /// <summary>
        /// JSON number grammar: -?(0|[1-9]digits)(.digits)?([eE][+-]?digits)?
        /// </summary>
        private static bool IsNumber(string s)
        {
            int i = 0;
            if (i < s.Length && s[i] == '-')
                i++;
            if (i >= s.Length || !IsDigit(s[i]))
                return false;
            if (s[i] == '0')
                i++;
            else
                while (i < s.Length && IsDigit(s[i])) i++;
            if (i < s.Length && s[i] == '.')
            {
                i++;
                if (i >= s.Length || !IsDigit(s[i]))
                    return false;
                while (i < s.Length && IsDigit(s[i])) i++;
            }
            if (i < s.Length && (s[i] == 'e' || s[i] == 'E'))
            {
                i++;
                if (i < s.Length && (s[i] == '+' || s[i] == '-'))
                    i++;
                if (i >= s.Length || !IsDigit(s[i]))
                    return false;
                while (i < s.Length && IsDigit(s[i])) i++;
            }
            return i == s.Length;
        }

        private static bool IsDigit(char c)
        {
            return c >= '0' && c <= '9';
        }
    }
}
