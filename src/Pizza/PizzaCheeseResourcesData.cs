/*
 * A ScriptableObject asset, created from the Pizza menu in the Unity editor, that ties one
 * CheeseType to its textures. It holds four albedo textures, one per stage, plus a single normal
 * map, a metallic-smoothness map and an ambient occlusion map. All values are set in the inspector
 * and exposed only through getters.
 */
using UnityEngine;

namespace Pizza
{
    [CreateAssetMenu(fileName = "PizzaCheeseResourcesData", menuName = "Pizza/Pizza Cheese Resources Data")]
    public class PizzaCheeseResourcesData : ScriptableObject
    {
        [SerializeField] private CheeseType cheeseType;
        /// <summary>
        /// Four albedo textures are indexed by stage 0 to 3. A caller picks one of them by stage
        /// rather than by index into a collection.
        /// </summary>
        [SerializeField] private Texture2D albedoTextureStage0;
        [SerializeField] private Texture2D albedoTextureStage1;
        [SerializeField] private Texture2D albedoTextureStage2;
        [SerializeField] private Texture2D albedoTextureStage3;

        /// <summary>
        /// Only albedo varies by stage. The normal, metallic-smoothness and occlusion maps are
        /// shared across all four stages.
        /// </summary>
        [SerializeField] private Texture2D normalTexture;
        [SerializeField] private Texture2D metallicSmoothnessTexture;
        [SerializeField] private Texture2D ambientOcclusionTexture;

        public CheeseType CheeseType
        {
            get { return cheeseType; }
        }

        public Texture2D AlbedoTextureStage0
        {
            get { return albedoTextureStage0; }
        }

        public Texture2D AlbedoTextureStage1
        {
            get { return albedoTextureStage1; }
        }

        public Texture2D AlbedoTextureStage2
        {
            get { return albedoTextureStage2; }
        }

        public Texture2D AlbedoTextureStage3
        {
            get { return albedoTextureStage3; }
        }

        public Texture2D NormalTexture
        {
            get { return normalTexture; }
        }

        public Texture2D MetallicSmoothnessTexture
        {
            get { return metallicSmoothnessTexture; }
        }

        public Texture2D AmbientOcclusionTexture
        {
            get { return ambientOcclusionTexture; }
        }
    }
}
