/*
 * Asset that lists each DLC's name with the asset bundle name prefix that marks its bundles.
 * DLCService loads it from Resources by name and scans the list in order, so entry order decides
 * between overlapping prefixes.
 */
using UnityEngine;

using System.Collections.Generic;


[CreateAssetMenu(fileName = "DLCServiceConfiguration", menuName = "CS/DLCServiceConfiguration", order = 49)]
public class DLCServiceConfiguration : ScriptableObject
{
    [System.Serializable]
    public class DLCData
    {
        [SerializeField] private string dlcName;
        [SerializeField] private string dlcAssetBundlesPrefix;

        public string DLCName => dlcName;
        public string DLCAssetBundlesPrefix => dlcAssetBundlesPrefix;
    }

    public List<DLCData> DlcDataCollection => dlcDataCollection;
    [SerializeField] private List<DLCData> dlcDataCollection = new List<DLCData>();
}
