using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class SteamDataSuiteManager : LanleTix.Singleton<SteamDataSuiteManager>
{
    protected override void Init()
    {
        base.Init();
        SteamDataSuite.Initialize();
    }
}
