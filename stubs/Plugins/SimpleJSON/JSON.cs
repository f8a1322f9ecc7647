// Stand-in for the SimpleJSON plug-in: the JSON entry point, JSON.Parse.
namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>
        /// Same as JSONNode.Parse: the tree of the text; malformed text throws FormatException.
        /// </summary>
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }
}
