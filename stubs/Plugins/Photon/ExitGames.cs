// Stand-in for Photon PUN: ExitGames.Client.Photon (the property Hashtable and OperationResponse).
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Photon's property table: a dictionary whose indexer gives null for a missing key.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(int x) : base(x)
        {
        }

        public new object this[object key]
        {
            get
            {
                object value;
                TryGetValue(key, out value);
                return value;
            }
            set
            {
                base[key] = value;
            }
        }

        public override string ToString()
        {
            List<string> pairs = new List<string>();
            foreach (KeyValuePair<object, object> pair in this)
            {
                pairs.Add(pair.Key + "=" + pair.Value);
            }
            return "{" + string.Join(", ", pairs.ToArray()) + "}";
        }
    }

    /// <summary>
    /// A server's answer to an operation (only passed to OnWebRpcResponse, which nothing raises here).
    /// </summary>
    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters;
    }
}
