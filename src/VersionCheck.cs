using UnityEngine;

using LanleTix;

public static class VersionCheck
{
    const string VERSION = "version";
    const string VERSION_ZERO = "0.0.0.0";
    const string VERSION_PATH = "Assets/Resources/version.txt";

    public static string GetVersionFilePath(string projectPath)
    {
        return $"{projectPath}/{VERSION_PATH}";
    }

    public static string Version
    {
        get
        {
            var version = Resources.Load(VERSION) as TextAsset;
            var value = VERSION_ZERO;
            if (!version.IsNull()) value = version?.text ?? VERSION_ZERO;

            return value;
        }
    }
}
