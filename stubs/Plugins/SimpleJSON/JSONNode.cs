// Stand-in for the SimpleJSON plug-in: JSONNode, the base of every node of a parsed or built JSON tree.
using System;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A node of a JSON tree: an object (JSONClass), an array (JSONArray) or a value (JSONData).
    /// Indexing a key or index that is not there gives a JSONLazyCreator, which compares equal to
    /// null and reads as an empty value; setting through it adds it to its parent.
    /// </summary>
    public abstract class JSONNode
    {
        public virtual JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(null, aKey); }
            set { throw new InvalidOperationException("This JSON node is not an object: " + GetType().Name); }
        }

        public virtual JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(null); }
            set { throw new InvalidOperationException("This JSON node is not an array: " + GetType().Name); }
        }

        /// <summary>
        /// The text of a value; objects, arrays, nulls and missing nodes read as "".
        /// </summary>
        public virtual string Value
        {
            get { return string.Empty; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual void Add(string aKey, JSONNode aItem)
        {
            throw new InvalidOperationException("Cannot add to a JSON node of type " + GetType().Name);
        }

        public virtual void Add(JSONNode aItem)
        {
            Add(string.Empty, aItem);
        }

        /// <summary>
        /// True for the nodes that compare equal to null: a missing node and a JSON null.
        /// </summary>
        internal virtual bool IsNullLike
        {
            get { return false; }
        }

        public int AsInt
        {
            get
            {
                int result;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                    return result;
                double d;
                if (TryParseDouble(Value, out d) && d >= int.MinValue && d <= int.MaxValue)
                    return (int)d;
                return 0;
            }
        }

        public long AsLong
        {
            get
            {
                long result;
                if (long.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                    return result;
                double d;
                if (TryParseDouble(Value, out d) && d >= long.MinValue && d <= long.MaxValue)
                    return (long)d;
                return 0;
            }
        }

        public float AsFloat
        {
            get
            {
                double d;
                return TryParseDouble(Value, out d) ? (float)d : 0f;
            }
        }

        public double AsDouble
        {
            get
            {
                double d;
                return TryParseDouble(Value, out d) ? d : 0.0;
            }
        }

        /// <summary>
        /// "true"/"false" in any case; a number is true when not 0; any other non-empty text is true.
        /// Setting it on a missing node adds a bool value to the parent.
        /// </summary>
        public virtual bool AsBool
        {
            get
            {
                var text = Value;
                bool result;
                if (bool.TryParse(text, out result))
                    return result;
                double d;
                if (TryParseDouble(text, out d))
                    return d != 0.0;
                return !string.IsNullOrEmpty(text);
            }
            set { throw new InvalidOperationException("Cannot set a bool on a JSON node of type " + GetType().Name); }
        }

        private static bool TryParseDouble(string text, out double result)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out result);
        }

        internal abstract void WriteTo(StringBuilder builder);

        /// <summary>
        /// The node as JSON text.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            WriteTo(builder);
            return builder.ToString();
        }

        public static JSONNode Parse(string aJSON)
        {
            return JSONParser.Parse(aJSON);
        }

        public static implicit operator JSONNode(string s)
        {
            return new JSONData(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static implicit operator JSONNode(int n)
        {
            return new JSONData(n);
        }

        public static implicit operator JSONNode(long n)
        {
            return new JSONData(n);
        }

        public static implicit operator JSONNode(float n)
        {
            return new JSONData(n);
        }

        public static implicit operator JSONNode(double n)
        {
            return new JSONData(n);
        }

        public static implicit operator JSONNode(bool b)
        {
            return new JSONData(b);
        }

        /// <summary>
        /// Nodes compare by reference, except that a missing node and a JSON null equal null.
        /// </summary>
        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (ReferenceEquals(a, null))
            {
                var other = b as JSONNode;
                return !ReferenceEquals(other, null) && other.IsNullLike;
            }
            if (b == null)
                return a.IsNullLike;
            return false;
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return this == obj;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
