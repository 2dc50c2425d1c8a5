/*
 * Maps the DLC enum to content names and localization keys, and resolves which DLC an asset bundle
 * belongs to by prefix matching against a configuration asset. Initialize must run before
 * TryGetAssetBundleDLCName, because the lookup reads the configuration that Initialize loads from
 * Resources. The two pair lists are fixed when the service is constructed and are exposed
 * read-only.
 */
using System.Collections.Generic;

public class DLCService
{
    public enum Dlcs
    {
        Default,
        PelneLor,
        ChaosTool,
        CC,
        Pizza,
        Shelter,
        Sushi
    }
    public static string PELNELOR_DLC_NAME = "dlc1";
    public static string CHAOS_TOOL_DLC_NAME = "chaosToolDlc";
    public static string BAKING_DLC_NAME = "cakescookies";
    public static string PIZZA_DLC_NAME = "pizza";
    public static string SHELTER_DLC_NAME = "shelter";
    public static string SUSHI_DLC_NAME = "sushi";

    public class DlcNameEnumPair
    {
        public Dlcs Dlc { get; }
        public string DlcName { get; }

        public DlcNameEnumPair(Dlcs dlc, string name)
        {
            Dlc = dlc;
            DlcName = name;
        }
    }

    public class DlcLocalizationKeyPair
    {
        public Dlcs Dlc { get; }
        public string LocalizationKey { get; }

        public DlcLocalizationKeyPair(Dlcs dlc, string localizationKey)
        {
            Dlc = dlc;
            LocalizationKey = localizationKey;
        }
    }

    /// <summary>
    /// Each enum value has one entry. Default and CC both map to BAKING_DLC_NAME, so a search by
    /// name cannot tell those two apart.
    /// </summary>
    private List<DlcNameEnumPair> dlcNameEnumPairs = new List<DlcNameEnumPair>()
    {
        new DlcNameEnumPair(Dlcs.Default, BAKING_DLC_NAME),
        new DlcNameEnumPair(Dlcs.PelneLor, PELNELOR_DLC_NAME),
        new DlcNameEnumPair(Dlcs.ChaosTool, CHAOS_TOOL_DLC_NAME),
        new DlcNameEnumPair(Dlcs.CC, BAKING_DLC_NAME),
        new DlcNameEnumPair(Dlcs.Pizza, PIZZA_DLC_NAME),
        new DlcNameEnumPair(Dlcs.Shelter, SHELTER_DLC_NAME),
        new DlcNameEnumPair(Dlcs.Sushi, SUSHI_DLC_NAME)
    };

    /// <summary>
    /// PelneLor and ChaosTool have no localization key, so a search for them finds nothing.
    /// </summary>
    private List<DlcLocalizationKeyPair> dlcLocalizationPairs = new List<DlcLocalizationKeyPair>()
    {
        new DlcLocalizationKeyPair(Dlcs.Default, "kitchen_BaseKitchen"),
        new DlcLocalizationKeyPair(Dlcs.CC, "gmode_DLC_02_title"),
        new DlcLocalizationKeyPair(Dlcs.Pizza, "pizza_mode"),
        new DlcLocalizationKeyPair(Dlcs.Shelter, "shelter_mode"),
        new DlcLocalizationKeyPair(Dlcs.Sushi, "sushi_mode"),
    };

    public IReadOnlyList<DlcNameEnumPair> DlcNameEnumPairs => dlcNameEnumPairs;
    public IReadOnlyList<DlcLocalizationKeyPair> DlcLocalizationPairs => dlcLocalizationPairs;
    private DLCServiceConfiguration config;

    public void Initialize()
    {
        // Resources.Load returns null when no asset named DLCServiceConfiguration sits in a
        // Resources folder, and the lookup below then throws on config.DlcDataCollection.
        config = UnityEngine.Resources.Load<DLCServiceConfiguration>("DLCServiceConfiguration");
    }

    /// <summary>
    /// Trying to resolve game DLC content bundle type with name
    /// Returns true if we know about DLC AssetBundle Prefix matches ccn AssetBundle name
    /// </summary>
    public bool TryGetAssetBundleDLCName(string assetBundleName, out string dlcName)
    {
        // An out parameter must be assigned on every path, so a false result leaves dlcName empty.
        dlcName = string.Empty;

        // Entries are checked in list order and the first prefix that assetBundleName starts with
        // wins. With prefixes "pizza" then "pizza_hd", the bundle "pizza_hd_01" resolves to the
        // first entry's DLC name.
        foreach (DLCServiceConfiguration.DLCData dlcDataCollection in config.DlcDataCollection)
        {
            if (assetBundleName.StartsWith(dlcDataCollection.DLCAssetBundlesPrefix))
            {
                dlcName = dlcDataCollection.DLCName;
                return true;
            }
        }

        return false;
    }
}
