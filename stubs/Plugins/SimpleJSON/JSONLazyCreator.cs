// Stand-in for the SimpleJSON plug-in: JSONLazyCreator, the node given for a missing key or index.
using System;
using System.Text;

namespace SimpleJSON
{
    /// <summary>
    /// Stands for a key or index that is not there: it equals null, reads as "" (0, false), and
    /// adds itself to its parent, as an object, an array or a value, once something is set on it.
    /// </summary>
    public class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Node;
        private readonly string m_Key;

        public JSONLazyCreator(JSONNode aNode)
        {
            m_Node = aNode;
            m_Key = null;
        }

        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            m_Node = aNode;
            m_Key = aKey;
        }

        private void Set(JSONNode aVal)
        {
            if (ReferenceEquals(m_Node, null))
                throw new InvalidOperationException("This missing JSON node has no object or array to be added to.");
            if (m_Key == null)
                m_Node.Add(aVal);
            else
                m_Node.Add(m_Key, aVal);
            m_Node = null;
        }

        public override JSONNode this[string aKey]
        {
            get { return new JSONLazyCreator(this, aKey); }
            set
            {
                var obj = new JSONClass();
                obj.Add(aKey, value);
                Set(obj);
            }
        }

        public override JSONNode this[int aIndex]
        {
            get { return new JSONLazyCreator(this); }
            set
            {
                var array = new JSONArray();
                array.Add(value);
                Set(array);
            }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            var obj = new JSONClass();
            obj.Add(aKey, aItem);
            Set(obj);
        }

        public override void Add(JSONNode aItem)
        {
            var array = new JSONArray();
            array.Add(aItem);
            Set(array);
        }

        public override bool AsBool
        {
            get { return false; }
            set { Set(new JSONData(value)); }
        }

        internal override bool IsNullLike
        {
            get { return true; }
        }

        internal override void WriteTo(StringBuilder builder)
        {
        }
    }
}
