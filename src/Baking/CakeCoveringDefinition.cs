/*
 * Holds the serialized setup of one cake covering kind: ids, covering type, base material,
 * customization settings, icon and hashtags. GetInstance builds a separate copy with new hashtag
 * objects and a new flag list, so hashtag and flag changes made on the copy leave this object
 * alone. Binary flags live in two lists. AddBinaryHashtagsFlags grows the serialized list, while
 * the BinaryHashtagsFlags property reads the second list, which only CopyHashtags fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace Baking
{
    [Serializable]
    public class CakeCoveringDefinition : ICakeCoveringInstantable
    {
        #region Fields

        [SerializeField] private int id;
        [SerializeField] private string nameID;
        /// <summary>
        /// FormerlySerializedAs makes values serialized under the field name "name" load into
        /// locID.
        /// </summary>
        [SerializeField, FormerlySerializedAs("name")] private string locID;

        [SerializeField] private CakeCoveringType cakeCoveringType;
        [SerializeField] private Material coveringMaterial;

        [Header("[ Customization Section ]")]
        [SerializeField] private bool isCustomizable;
        /// <summary>
        /// This is the material color property that CakeCoveringDefinitionInstance sets when it
        /// tints a customizable covering's material.
        /// </summary>
        [SerializeField] private string materialColorPropertyName = string.Empty;
        [SerializeField] private Color defaultCustomizableColor = Color.white;

        [Header("[ UI ]")]
        [SerializeField] private Sprite iconSprite;

        [SerializeField] private List<BakingHashtag> hashtags = new List<BakingHashtag>();
        private List<BakingHashtag> addedHashtags = new List<BakingHashtag>();
        private List<BakingHashtag> hashtagsPoints = new List<BakingHashtag>();
        [SerializeField] private List<string> binaryHashtagsFlags = new List<string>();
        private List<string> addedBinaryHashtagsFlags = new List<string>();

        #endregion

        #region Properties

        public int ID => id;

        public string NameID => nameID;
        public string LocID => locID;
        public CakeCoveringType CakeCoveringType => cakeCoveringType;
        public Material CoveringMaterial => coveringMaterial;
        public bool IsCustomizable => isCustomizable;
        public string MaterialColorPropertyName => materialColorPropertyName;
        public Color DefaultCustomizableColor => defaultCustomizableColor;
        public List<BakingHashtag> Hashtags => hashtags;
        /// <summary>
        /// Returns the second flag list, not the serialized one. It stays empty until CopyHashtags
        /// runs, and it does not show flags that AddBinaryHashtagsFlags adds after that call.
        /// </summary>
        public List<string> BinaryHashtagsFlags => addedBinaryHashtagsFlags;
        public Sprite IconSprite => iconSprite;

        #endregion
        #region Methods
        /// <summary>
        /// Adds each flag that is not already in the serialized list. A flag repeated in the input,
        /// or one already present, is stored only once.
        /// </summary>
        public void AddBinaryHashtagsFlags(List<string> binaryHashtags)
        {
            foreach (string flag in binaryHashtags)
            {
                if (!binaryHashtagsFlags.Contains(flag))
                {
                    binaryHashtagsFlags.Add(flag);
                }
            }
        }

        /// <summary>
        /// Appends rather than replaces. Each call adds another copy of every hashtag and flag, so
        /// calling it twice leaves duplicates.
        /// </summary>
        public void CopyHashtags()
        {
            foreach (BakingHashtag hashtag in hashtags)
            {
                addedHashtags.Add(new BakingHashtag(hashtag.Hashtag, hashtag.HashtagIntensity));
            }

            addedBinaryHashtagsFlags.AddRange(binaryHashtagsFlags);
        }

        public CakeCoveringDefinition GetInstance()
        {
            CakeCoveringDefinition definition = new CakeCoveringDefinition();

            definition.id = id;
            definition.nameID = nameID;
            definition.locID = locID;
            definition.cakeCoveringType = cakeCoveringType;
            definition.coveringMaterial = coveringMaterial;
            definition.isCustomizable = isCustomizable;
            definition.materialColorPropertyName = materialColorPropertyName;
            definition.defaultCustomizableColor = defaultCustomizableColor;
            // The flag list is copied, so AddBinaryHashtagsFlags on the copy leaves the source
            // untouched.
            definition.binaryHashtagsFlags = new List<string>(binaryHashtagsFlags);
            definition.iconSprite = iconSprite;

            foreach (BakingHashtag hashtag in hashtags)
            {
                // Each hashtag becomes a new object, so SetIntensity on the copy's hashtags leaves
                // this definition's values unchanged. The copy's added lists start empty.
                definition.hashtags.Add(new BakingHashtag(hashtag.Hashtag, hashtag.HashtagIntensity));
            }

            return definition;
        }
        #endregion
    }
}
