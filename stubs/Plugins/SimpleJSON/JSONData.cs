// Stand-in for the SimpleJSON plug-in: JSONData, a string, number, bool or null value kept as its text.
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A JSON value. The value is stored as a string; what it was made from decides how it is
    /// written: strings quoted, numbers and bools bare, a null string as null.
    /// </summary>
    public class JSONData : JSONNode
    {
        private enum Kind
        {
            Text,
            Number,
            Bool,
            Null
        }

        private string m_Data;
        private Kind m_Kind;

        public JSONData(string aData)
        {
            m_Data = aData;
            m_Kind = aData == null ? Kind.Null : Kind.Text;
        }

        public JSONData(int aData)
        {
            m_Data = aData.ToString(CultureInfo.InvariantCulture);
            m_Kind = Kind.Number;
        }

        public JSONData(long aData)
        {
            m_Data = aData.ToString(CultureInfo.InvariantCulture);
            m_Kind = Kind.Number;
        }

        public JSONData(float aData)
        {
            m_Data = aData.ToString("R", CultureInfo.InvariantCulture);
            m_Kind = Kind.Number;
        }

        public JSONData(double aData)
        {
            m_Data = aData.ToString("R", CultureInfo.InvariantCulture);
            m_Kind = Kind.Number;
        }

        public JSONData(bool aData)
        {
            m_Data = aData ? "true" : "false";
            m_Kind = Kind.Bool;
        }

        private JSONData(string aData, Kind aKind)
        {
            m_Data = aData;
            m_Kind = aKind;
        }

        /// <summary>
        /// A bare token of the JSON text (number, true, false or null), kept as written.
        /// </summary>
        internal static JSONData FromToken(string token)
        {
            if (token == "null")
                return new JSONData(null, Kind.Null);
            if (token == "true" || token == "false")
                return new JSONData(token, Kind.Bool);
            return new JSONData(token, Kind.Number);
        }

        public override string Value
        {
            get { return m_Kind == Kind.Null ? string.Empty : m_Data; }
        }

        public override bool AsBool
        {
            get { return base.AsBool; }
            set
            {
                m_Data = value ? "true" : "false";
                m_Kind = Kind.Bool;
            }
        }

        internal override bool IsNullLike
        {
            get { return m_Kind == Kind.Null; }
        }

        /// <summary>
        /// Numbers and bools are written bare and a null as null here, whereas the SimpleJSON
        /// version that has JSONData writes every value as a quoted, escaped string, so numbers
        /// come out as "5" there.
        /// </summary>
        internal override void WriteTo(StringBuilder builder)
        {
            switch (m_Kind)
            {
                case Kind.Null:
                    builder.Append("null");
                    break;
                case Kind.Text:
                    WriteString(builder, m_Data);
                    break;
                default:
                    builder.Append(m_Data);
                    break;
            }
        }

        internal static void WriteString(StringBuilder builder, string text)
        {
            builder.Append('"');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '"': builder.Append("\\\""); break;
                    case '\\': builder.Append("\\\\"); break;
                    case '\n': builder.Append("\\n"); break;
                    case '\r': builder.Append("\\r"); break;
                    case '\t': builder.Append("\\t"); break;
                    case '\b': builder.Append("\\b"); break;
                    case '\f': builder.Append("\\f"); break;
                    default:
                        if (c < ' ')
                            builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                        else
                            builder.Append(c);
                        break;
                }
            }
            builder.Append('"');
        }
    }
}
