// Stand-in for the SimpleJSON plug-in: JSONClass, a JSON object whose keys keep their order.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A JSON object. Enumerating it gives its key/value pairs in the order the keys were added.
    /// </summary>
    public class JSONClass : JSONNode, IEnumerable<KeyValuePair<string, JSONNode>>
    {
        private readonly List<string> m_Keys = new List<string>();
        private readonly Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

        /// <summary>
        /// A missing key gives a JSONLazyCreator that equals null; setting a key adds or replaces it.
        /// </summary>
        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode node;
                if (m_Dict.TryGetValue(aKey, out node))
                    return node;
                return new JSONLazyCreator(this, aKey);
            }
            set { Add(aKey, value); }
        }

        public override int Count
        {
            get { return m_Keys.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            if (ReferenceEquals(aItem, null))
                aItem = new JSONData((string)null);
            if (!m_Dict.ContainsKey(aKey))
                m_Keys.Add(aKey);
            m_Dict[aKey] = aItem;
        }

        public IEnumerator<KeyValuePair<string, JSONNode>> GetEnumerator()
        {
            foreach (var key in m_Keys)
                yield return new KeyValuePair<string, JSONNode>(key, m_Dict[key]);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append('{');
            for (int i = 0; i < m_Keys.Count; i++)
            {
                if (i > 0)
                    builder.Append(',');
                JSONData.WriteString(builder, m_Keys[i]);
                builder.Append(':');
                m_Dict[m_Keys[i]].WriteTo(builder);
            }
            builder.Append('}');
        }
    }
}
