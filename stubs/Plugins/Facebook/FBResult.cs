// Stand-in for the Facebook SDK: FBResult, the answer to a log-in or Graph API call.
using UnityEngine;

public class FBResult
{
    public FBResult(string text, string error)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }

    public string Error { get; private set; }

    public Texture2D Texture
    {
        get { return null; }
    }
}
