/*
 * Asset that holds the maki settings. Prefab entries pair an ingredient count and size with a
 * product ID, a prefab reference, a localization key and a rolling mat content size. Filling
 * entries map a product ID to a fill material. Content-size entries give a rice blob count for
 * each rolling mat size, and one float threshold decides plate placement. Outside play mode,
 * OnValidate rebuilds each filling's hidden label under a temporary language switch, then restores
 * the previous language. A context-menu command sorts the fillings by product ID.
 */
using AssetBundles;
using Newtonsoft.Json;
using Sushi;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SushiMakiConfigurationNode", menuName = "Configuration/Sushi/Sushi Maki Configuration Node")]
    public class SushiMakiConfigurationNode : ScriptableObjectConfigurationNode
    {
        [Serializable]
        public class SushiMakiPrefabData
        {
            [SerializeField] private int ingredientsAmount;
            [SerializeField] private int productId;
            [SerializeField] private MakiSize makiSize;
            [SerializeField] private AssetBundleAssetReference makiPrefab;
            [SerializeField] private string makiTypeLocId;
            [SerializeField] private RollingMatContent.ContentSizeType rollingMatContentType;

            public int IngredientsAmount => ingredientsAmount;
            public int ProductId => productId;
            public MakiSize MakiSize => makiSize;
            public AssetBundleAssetReference MakiPrefab => makiPrefab;
            public string MakiTypeLocId => makiTypeLocId;
            public RollingMatContent.ContentSizeType RollingMatContentType => rollingMatContentType;
        }

        [Serializable]
        public class SushiMakiFillingsData
        {
            /// <summary>
            /// Only written by UpdateInspectorProperties. It is hidden from the inspector and has
            /// no public accessor.
            /// </summary>
            [SerializeField, HideInInspector] private string niceName;
            [SerializeField] private int productID;
            [SerializeField] Material makiRollFillMaterial;

            public int ProductID => productID;
            public Material MakiRollFillMaterial => makiRollFillMaterial;

            public void UpdateInspectorProperties()
            {
                // For productID 12 this builds "12 - " followed by whatever Localization returns
                // for the key "product_12".
                niceName = $"{productID} - {Localization.Get($"product_{productID}")}";
            }
        }

        [Serializable]
        public class RollingMatContentTypeConfig
        {
            [SerializeField] RollingMatContent.ContentSizeType contentType;
            [SerializeField] private int riceBlobCount;

            public RollingMatContent.ContentSizeType ContentType => contentType;
            public int RiceBlobCount => riceBlobCount;
        }

        [Tooltip("The ratio between length and radius that decides how the Maki will be placed on a plate")]
        [SerializeField] float xyRatioThreshold;
        [SerializeField] private List<SushiMakiPrefabData> makiDataCollection;
        [SerializeField] private List<SushiMakiFillingsData> makiFillingsDataCollection;
        [SerializeField] private List<RollingMatContentTypeConfig> rollingMatContentTypes;

        public List<SushiMakiPrefabData> MakiDataCollection => makiDataCollection;
        public List<SushiMakiFillingsData> MakiFillingsDataCollection => makiFillingsDataCollection;
        public List<RollingMatContentTypeConfig> RollingMatContentTypes => rollingMatContentTypes;

        public float XYRatioThreshold => xyRatioThreshold;

        protected virtual void OnValidate()
        {
            // The labels are rebuilt only in edit mode, so the global language change below never
            // happens during play.
            if (Application.isPlaying == false)
            {
                // The current language is saved first so it can be restored after the labels are
                // built. The editor's chosen language is therefore unchanged once validation ends.
                string oldLanguage = Localization.language;
                Localization.language = "Polish";
                // ForEach needs a non-null list. Each filling's label is built while the language
                // is set to Polish.
                makiFillingsDataCollection.ForEach(element => element.UpdateInspectorProperties());
                Localization.language = oldLanguage;
            }
        }

        [ContextMenu("Sort definitions by ID")]
        void SortDefinitionsByID()
        {
            // List.Sort reorders the serialized list in place and is not stable, so fillings that
            // share a product ID may swap places.
            MakiFillingsDataCollection.Sort(SlicedProductDefinitionComparer);
        }

        int SlicedProductDefinitionComparer(SushiMakiFillingsData first, SushiMakiFillingsData second)
        {
            // Ascending by ProductID: comparing 5 with 9 returns a negative number, so the entry
            // with ID 5 comes first.
            return first.ProductID.CompareTo(second.ProductID);
        }
    }
}
