/*
 * Represents one concrete covering that a player uses or saves. It holds a configured definition's
 * id plus its own mixed color, lock state and texture offset, and these are the values written to
 * JSON. The definition and the material are both looked up lazily and cached in JsonIgnore fields,
 * so after loading they are rebuilt from configurationID on first access. The material is an
 * instantiated copy of the definition's material, tinted with the mixed color when the definition
 * is customizable and given the stored texture offset. Locking freezes color and offset changes,
 * and CreateDataOnlyClone yields an unlocked copy.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public sealed class CakeCoveringDefinitionInstance : IBakingHashtagOwner
    {
        #region Fields

        /// <summary>
        /// Every covering built from an id starts with white added at 5 ml before any dye.
        /// </summary>
        private const float COVERING_INITIAL_COLOR_MILLILITERS = 5.0f;

        [JsonProperty] private string configurationID;
        [JsonProperty] private string uniqueName;
        [JsonProperty] private DyeableColorData colorData;
        [JsonProperty] private bool isLocked;

        [JsonIgnore] private Material cakeCoveringMaterial;
        [JsonIgnore] private CakeCoveringDefinition cakeCoveringDefinition;

        [JsonProperty] private bool hasSetTextureOffset;
        [JsonProperty] private Vector2 textureOffset;
        private const string COVERING_TEXTURE_OFFSET_NAME = "_MainTex";

        #endregion

        #region Properties

        [JsonIgnore] public string ConfigurationID => configurationID;

        [JsonIgnore] public string UniqueName { get => uniqueName; set => uniqueName = value; }
        [JsonIgnore] public Color CakeCoveringColor => colorData.Color;

        /// <summary>
        /// Falls back to Unknown when no definition is found for configurationID.
        /// </summary>
        [JsonIgnore] public CakeCoveringType CakeCoveringType => OriginalDefinition?.CakeCoveringType ?? CakeCoveringType.Unknown;
        [JsonIgnore] public bool IsLocked { get => isLocked; private set => isLocked = value; }

        [JsonIgnore] public Material CakeCoveringMaterial
        {
            get
            {
                // Creates the material on first read and keeps it. While the definition can't be
                // found, CreateCakeCoveringMaterial returns null, so the next read tries again.
                cakeCoveringMaterial = cakeCoveringMaterial ?? CreateCakeCoveringMaterial();

                return cakeCoveringMaterial;
            }
        }

        [JsonIgnore]
        public CakeCoveringDefinition OriginalDefinition
        {
            get
            {
                // Caches the configuration lookup. A null result is looked up again on the next
                // read.
                cakeCoveringDefinition = cakeCoveringDefinition ?? Game.Configurations.Baking.CakeCoverings.FindCakeCoveringDefinition(ConfigurationID);

                return cakeCoveringDefinition;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Used by CreateDataOnlyClone and by JSON deserialization. It leaves colorData unset.
        /// </summary>
        public CakeCoveringDefinitionInstance()
        {
        }

        public CakeCoveringDefinitionInstance(string id)
        {
            configurationID = id;

            colorData = new DyeableColorData();
            colorData.AddColor(Color.white, COVERING_INITIAL_COLOR_MILLILITERS);
        }

        public void DissolveMaterial()
        {
            UnityEngine.Object.Destroy(CakeCoveringMaterial);
        }

        public CakeCoveringDefinitionInstance CreateDataOnlyClone()
        {
            // The clone does not copy isLocked, the texture offset or the material. It therefore
            // starts unlocked and builds its own material on first use.
            return new CakeCoveringDefinitionInstance()
            {
                uniqueName = uniqueName,
                configurationID = configurationID,
                cakeCoveringDefinition = cakeCoveringDefinition,
                colorData = new DyeableColorData(colorData),
            };
        }

        public void Lock()
        {
            IsLocked = true;
        }

        public void AddColor()
        {
            if (IsLocked) return;
        }

        public void AddColor(Color color, float milliliters)
        {
            // Does nothing on a locked covering or when the definition can't be found. Otherwise
            // the new mixed color goes straight to the material under the definition's color
            // property name.
            if (IsLocked || OriginalDefinition == null) return;

            colorData.AddColor(color, milliliters);
            CakeCoveringMaterial.SetColor(OriginalDefinition.MaterialColorPropertyName, colorData.Color);
        }

        public bool IsSameAs(CakeCoveringDefinitionInstance otherCakeCovering)
        {
            if (otherCakeCovering == null)
            {
                return false;
            }

            // Definitions are compared by reference. Two instances match only if they resolve to
            // the same definition object, or both resolve to none.
            if (OriginalDefinition != otherCakeCovering.OriginalDefinition)
            {
                return false;
            }

            // Color matters only for customizable coverings. Two instances of a non-customizable
            // kind count as equal even with different colors.
            if (OriginalDefinition != null && OriginalDefinition.IsCustomizable && CakeCoveringColor != otherCakeCovering.CakeCoveringColor)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Randomizes the texture offset of the material and remembers it,
        /// so a recreated material gets the same offset
        /// </summary>
        public void RandomizeTextureOffsets()
        {
            // Skipped when the covering is locked or when no material can be built.
            if (CakeCoveringMaterial == null || IsLocked)
            {
                return;
            }
            Vector2 prevOffset = textureOffset;

            textureOffset = new Vector2(UnityEngine.Random.value, UnityEngine.Random.value);

            // The icing shouldn't have a change to the y-offset
            textureOffset.y = CakeCoveringType == CakeCoveringType.Icing ? prevOffset.y : textureOffset.y;

            CakeCoveringMaterial.SetTextureOffset(COVERING_TEXTURE_OFFSET_NAME, textureOffset);
            // Once this flag is set, CreateCakeCoveringMaterial applies the stored offset to any
            // later material instead of reading the material's own offset.
            hasSetTextureOffset = true;
        }

        private Material CreateCakeCoveringMaterial()
        {
            if (OriginalDefinition == null)
            {
                return null;
            }

            Material material = null;

            if (OriginalDefinition.IsCustomizable)
            {
                material = UnityEngine.Object.Instantiate(OriginalDefinition.CoveringMaterial);
                material.SetColor(OriginalDefinition.MaterialColorPropertyName, colorData.Color);
            }
            else
            {
                material = UnityEngine.Object.Instantiate(OriginalDefinition.CoveringMaterial);
            }

            if (hasSetTextureOffset)
            {
                material.SetTextureOffset(COVERING_TEXTURE_OFFSET_NAME, textureOffset);
            }
            else
            {
                // With no stored offset, the material's own offset is read back.
                // RandomizeTextureOffsets then keeps that original y value for icing.
                textureOffset = material.GetTextureOffset(COVERING_TEXTURE_OFFSET_NAME);
            }

            return material;
        }


        public Dictionary<string, float> GetHashtags()
        {
            Dictionary<string, float> hashtags = new Dictionary<string, float>();
            foreach (BakingHashtag hashtag in Game.Configurations.Baking.CakeCoverings.FindCoveringHashtags(ConfigurationID))
            {
                if(!hashtags.ContainsKey(hashtag.Hashtag))
                    hashtags.Add(hashtag.Hashtag,0);

                // Intensities of repeated entries add up: two entries for one hashtag with 0.5 and
                // 0.3 give 0.8.
                hashtags[hashtag.Hashtag]+=(hashtag.HashtagIntensity);
            }

            return hashtags;
        }
        #endregion
    }
}
