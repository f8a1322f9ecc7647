/*
 * Builds one JSON command for the server through chained calls. Command creates a root object
 * whose "controller" key holds the name. Each Parameter or Flag call writes into one shared params
 * object, stores it under "params" in the root and returns the same instance. ToString serializes
 * the root. Setting the same name twice keeps the last value.
 */
using System.Collections.Generic;
using SimpleJSON;


namespace CaltaTix.Legion.Quark
{
    /// <summary>
    /// Request and convert to JSON
    /// </summary>
    public class QuarkRequest
    {
        private readonly JSONClass rootData;
        private readonly JSONClass parameters;
        private readonly JSONArray additions;

    /// <summary>
    /// Create request by command name
    /// </summary>
    /// <param name="commandName">Command name</param>
        private QuarkRequest(string commandName)
        {
            rootData = new JSONClass();
            parameters = new JSONClass();
            additions = new JSONArray();
            rootData["controller"] = commandName;
        }

        /// <summary>
        /// Constructor for Request Builder
        /// </summary>
        /// <param name="commandName"></param>
        /// <returns></returns>
        public static QuarkRequest Command(string commandName)
        {
            return new QuarkRequest(commandName);
        }

        /// <summary>
        /// Set value by key
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public QuarkRequest Parameter(string name, string value)
        {
            parameters[name] = value;
            // Attaching params here rather than in the constructor means a request with no
            // Parameter or Flag call serializes with only the controller key.
            rootData["params"] = parameters;
            return this;
        }

        public QuarkRequest Parameter(string name, int value)
        {
            parameters[name] = value;
            rootData["params"] = parameters;
            return this;
        }

        public QuarkRequest Parameter(string name, bool value)
        {
            // Sets the value through AsBool on the node the indexer returns, instead of assigning
            // a whole node as the other overloads do.
            parameters[name].AsBool = value;
            rootData["params"] = parameters;
            return this;
        }

        public QuarkRequest Parameter(string name, JSONNode value)
        {
            parameters[name] = value;
            rootData["params"] = parameters;
            return this;
        }

        /// <summary>
        /// Copies the ints into a new JSONArray in order. An empty list gives an empty array, and a
        /// null list throws at the Count read.
        /// </summary>
        public QuarkRequest Parameter(string name, List<int> intList)
        {
            var json_list = new JSONArray();
            for (int i = 0; i < intList.Count; i++)
            {
                json_list.Add(intList[i]);
            }
            parameters[name] = json_list;
            rootData["params"] = parameters;
            return this;
        }

        public QuarkRequest Parameter(string name, List<string> strList)
        {
            var jsonList = new JSONArray();
            for (var i = 0; i < strList.Count; i++)
                jsonList.Add(strList[i]);
            parameters[name] = jsonList;
            rootData["params"] = parameters;
            return this;
        }

        public QuarkRequest Flag(string flag)
        {
            // Appends to the single additions array kept for this request, so Flag("a").Flag("b")
            // sends ["a","b"] under "Additions". The same flag given twice appears twice.
            additions.Add(string.Empty, flag);
            parameters["Additions"] = additions;
            rootData["params"] = parameters;
            return this;
        }

        /// <summary>
        /// Convert request to json
        /// </summary>
        /// <returns>Request json</returns>
        public override string ToString()
        {
            return rootData.ToString();
        }
    }
}
