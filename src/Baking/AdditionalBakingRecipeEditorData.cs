/*
 * A ScriptableObject asset, fetched lazily from Resources through the static Asset property, holds
 * prefab lists and small localization tables. Its lookups resolve kneading tools by type and
 * localization keys by id or form type, falling back to fixed strings when nothing matches. A
 * static table maps container ids to sub-action types. GetBakingcontainerSubActions returns the
 * mapped list, or a fresh list of the same two types for ids not in the table.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking
{
    /// <summary>
    /// Object that store all references for items that are not configured but still needed to display in Cooking Failure menu
    /// For example most items require localisation. In this case small localisation list is defined here
    /// </summary>
    [CreateAssetMenu( fileName = "Additional Baking Recipe Editor Consts", menuName = "CS/Baking/AdditionalRecipeEditorData", order = 97 )]
    public class AdditionalBakingRecipeEditorData : ScriptableObject
    {
        /// <summary>
        /// Searched by GetKneadingToolLocalization; if two entries share an attachment type, only
        /// the first is ever returned.
        /// </summary>
        [SerializeField]
        List<KneadAttachmentLocalization> kneadAttachmentLocalizations = new List<KneadAttachmentLocalization>();
        /// <summary>
        /// Matched on FormID and FormType together, so one id can carry a different key per form
        /// type.
        /// </summary>
        [SerializeField]
        List<BakingFormsLocalization> formsLocalization = new List<BakingFormsLocalization>();

        /// <summary>
        /// KneadingTools reads the KneadingMachineTool component from each of these prefabs, in
        /// list order.
        /// </summary>
        [SerializeField]
        private List<GameObject> kneadingToolsPrefabs;
        [SerializeField]
        private List<GameObject> bakingForms;
        [SerializeField]
        private List<GameObject> doughDispenserAttachments;

        /// <summary>
        /// Lookups return the stored list instances, so a caller that modifies a returned list
        /// changes it for every later lookup of that id.
        /// </summary>
        public static Dictionary<int, List<System.Type>> TranferIntoBakingFormSubactions = new Dictionary<int, List<System.Type>>()
        {
            { 2100, new List<System.Type>(){typeof(global::RecipesComponentData.AlternateWithDoughAction), typeof(global::RecipesComponentData.BakeWithTemperatureAction)} },
            { 2101, new List<System.Type>(){typeof(global::RecipesComponentData.AlternateWithDoughAction), typeof(global::RecipesComponentData.BakeWithTemperatureAction)} },
            { 2102, new List<System.Type>(){typeof(global::RecipesComponentData.AlternateWithDoughAction), typeof(global::RecipesComponentData.BakeWithTemperatureAction)} },
            { 2103, new List<System.Type>(){typeof(global::RecipesComponentData.AlternateWithDoughAction), typeof(global::RecipesComponentData.BakeWithTemperatureAction)} },
            { 2104, new List<System.Type>(){typeof(global::RecipesComponentData.AlternateWithDoughAction), typeof(global::RecipesComponentData.BakeWithTemperatureAction)} },
            { 2105, new List<System.Type>(){typeof(global::RecipesComponentData.AlternateWithDoughAction), typeof(global::RecipesComponentData.BakeWithTemperatureAction)} },
            { 2106, new List<System.Type>(){typeof(global::RecipesComponentData.AlternateWithDoughAction), typeof(global::RecipesComponentData.BakeWithTemperatureAction)} },
            { 2107, new List<System.Type>(){typeof(global::RecipesComponentData.AlternateWithDoughAction), typeof(global::RecipesComponentData.BakeWithTemperatureAction)} },
            { 2108, new List<System.Type>(){typeof(global::RecipesComponentData.AlternateWithDoughAction), typeof(global::RecipesComponentData.BakeWithTemperatureAction)} },
        };

        [System.Serializable]
        private class KneadAttachmentLocalization
        {
            public string LocID;
            public KneadingMachineToolsType Attachment;
        }

        /// <summary>
        /// Each access builds a new list through GetComponent; a prefab without the component gives
        /// a null entry.
        /// </summary>
        public List<KneadingMachineTool> KneadingTools { get { return kneadingToolsPrefabs.Select( tool => tool.GetComponent<KneadingMachineTool>() ).ToList(); } }
        public List<IBakingDoughDispenserAttachment> DoughDispenserAttachments { get { return doughDispenserAttachments.Select( attachment => attachment.GetComponent<IBakingDoughDispenserAttachment>() ).ToList(); } }
        public List<IBakingForm> BakingForms { get { return bakingForms.Select( tool => tool.GetComponent<IBakingForm>() ).ToList(); } }

        public KneadingMachineTool GetKneadingTool( KneadingMachineToolsType type )
        {
            // Rebuilds the tool list on every call and returns the first tool with a matching
            // ToolType, or null.
            return KneadingTools.FirstOrDefault( tool => tool.ToolType == type );
        }

        public string GetKneadingToolLocalization( KneadingMachineToolsType type )
        {
            // FirstOrDefault yields null when no entry matches, which leads to the empty-string
            // return below.
            KneadAttachmentLocalization localization = kneadAttachmentLocalizations.FirstOrDefault( elem => elem.Attachment == type );
            if ( localization != null )
            {
                return localization.LocID;
            }
            return "";
        }

        /// <summary>
        /// The result is the component prefix plus the id, e.g. id 12 gives
        /// "bakingRecipeComponent_12".
        /// </summary>
        public static string GetCakeLocalization( int id )
        {
            return BakingRecipeComponent.prefix + id;
        }

        public string GetDoughDispenserAttachemntLocalizationKey(int id)
        {
            // The serialized lists are not consulted; id 3 gives "dummy_3".
            return "dummy_" + id;
        }

        BakingFormsLocalization GetFormLocalizationData( int id, FormType type )
        {
            return formsLocalization.FirstOrDefault( elem => elem.FormID == id && elem.FormType == type );
        }

        public string GetFormTransferLocalization( int id, FormType type )
        {
            BakingFormsLocalization form = GetFormLocalizationData( id, type );
            if ( form != null )
            {
                return form.FormTransferLocID;
            }
            // Missing form entries give "NoLoc", while a missing kneading entry gives an empty
            // string.
            return "NoLoc";
        }

        private static AdditionalBakingRecipeEditorData asset;
        /// <summary>
        /// The first access loads the asset by its menu file name and caches it in a static field;
        /// if loading yields null, the next access tries again.
        /// </summary>
        public static AdditionalBakingRecipeEditorData Asset
        {
            get
            {
                if ( asset == null )
                {
                    asset = Resources.Load<AdditionalBakingRecipeEditorData>( "Additional Baking Recipe Editor Consts" );
                }
                return asset;
            }
        }

        /// <summary>
        /// Unknown ids get a new list on each call, so changing it does not touch the table.
        /// </summary>
        public static List<System.Type> GetBakingcontainerSubActions(int containerID)
        {
            if (TranferIntoBakingFormSubactions.ContainsKey(containerID))
            {
                return TranferIntoBakingFormSubactions[containerID];
            }
            return new List<System.Type>() { typeof(global::RecipesComponentData.AlternateWithDoughAction), typeof(global::RecipesComponentData.BakeWithTemperatureAction) };
        }
    }
}
