// Stand-in for the SimpleJSON plug-in: JSONArray, a JSON array.
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// A JSON array. Add with a key ignores the key.
    /// </summary>
    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> m_List = new List<JSONNode>();

        /// <summary>
        /// An index out of range gives a JSONLazyCreator that equals null; setting one out of
        /// range appends.
        /// </summary>
        public override JSONNode this[int aIndex]
        {
            get
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                    return new JSONLazyCreator(this);
                return m_List[aIndex];
            }
            set
            {
                if (aIndex < 0 || aIndex >= m_List.Count)
                    Add(value);
                else
                    m_List[aIndex] = ReferenceEquals(value, null) ? new JSONData((string)null) : value;
            }
        }

        public override int Count
        {
            get { return m_List.Count; }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add(ReferenceEquals(aItem, null) ? new JSONData((string)null) : aItem);
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void WriteTo(StringBuilder builder)
        {
            builder.Append('[');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0)
                    builder.Append(',');
                m_List[i].WriteTo(builder);
            }
            builder.Append(']');
        }
    }
}
