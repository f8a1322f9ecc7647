// Stand-in for the Google Play OBB Downloader plug-in: the expansion folder is a local folder; fetching writes the main OBB file there.
using System.IO;
using UnityEngine;

public class GooglePlayDownloader
{
    private const string MainObbName = "main.obb";

    public static string GetExpansionFilePath()
    {
        string path = Path.Combine(Application.persistentDataPath, "obb");
        Directory.CreateDirectory(path);
        return path;
    }

    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null)
        {
            return null;
        }
        string path = Path.Combine(expansionFilePath, MainObbName);
        return File.Exists(path) ? path : null;
    }

    public static void FetchOBB()
    {
        string path = Path.Combine(GetExpansionFilePath(), MainObbName);
        if (!File.Exists(path))
        {
            File.WriteAllBytes(path, new byte[0]);
        }
    }
}
