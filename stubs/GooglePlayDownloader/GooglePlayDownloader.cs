// Stand-in for the Android expansion-file plug-in (GooglePlayDownloader): the device is Android, the
// expansion folder is under the data folder, and fetching writes the main expansion file there as the store would.
using System.IO;
using UnityEngine;

public class GooglePlayDownloader
{
    // The version code of the package installed on the stand-in device.
    public const int VersionCode = 1;
    const string PackageName = "com.FenvaLio.starfall";

    public static bool RunningOnAndroid()
    {
        return Application.platform == RuntimePlatform.Android;
    }

    public static string GetExpansionFilePath()
    {
        string path = Path.Combine(Application.persistentDataPath, "Android/obb/" + PackageName);
        Directory.CreateDirectory(path);
        return path;
    }

    static string MainFile(string expansionPath)
    {
        return expansionPath + "/main." + VersionCode + "." + PackageName + ".obb";
    }

    public static string GetMainOBBPath(string expansionPath)
    {
        string file = MainFile(expansionPath);
        return File.Exists(file) ? file : null;
    }

    public static void FetchOBB()
    {
        string file = MainFile(GetExpansionFilePath());
        File.WriteAllText(file, "expansion file " + file);
        Debug.Log("Expansion file downloaded to " + file);
    }
}
