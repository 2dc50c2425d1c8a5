/*
 * Inspector-edited pairing of a content ID with the names of the asset bundles it requires; the
 * getter returns the list itself.
 */
using System.Collections.Generic;
using UnityEngine;


namespace Configuration
{
    [System.Serializable]
    public class ContentAssetBundleConfigurationData
    {
        [SerializeField]
        string contentID;
        [SerializeField]
        List<string> requiredAssetBundleNames;
        
        public string ContentID => contentID;
        public List<string> RequiredAssetBundleNames => requiredAssetBundleNames; 
    }
}
