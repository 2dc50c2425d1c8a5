/*
 * Serializable settings for one dough-to-pizza transformation: the resulting pizza ID, the
 * blending material, the dough and pizza texture sets, and an ordered list of mesh phases. Fields
 * are set in the inspector or through the nested constructors, and are exposed only through
 * read-only properties.
 */
using UnityEngine;

[System.Serializable]
public class PizzaTransformationData
{
    [SerializeField]
    private int resultPizzaID;
    
    [SerializeField]
    private Material transformationMaterial;

    [SerializeField]
    private TransformationTextureSet doughTextures;

    [SerializeField]
    private TransformationTextureSet pizzaTextures;

    /// <summary>
    /// Order matters: index 0 is the first phase, and the last entry receives the pizza textures in
    /// PizzaTransformation.
    /// </summary>
    [SerializeField]
    private TransformationMeshSet[] transformationMeshes;

    public int ResultPizzaID => resultPizzaID;
    public Material TransformationMaterial => transformationMaterial;
    public TransformationTextureSet DoughTextures => doughTextures;
    public TransformationTextureSet PizzaTextures => pizzaTextures;
    public TransformationMeshSet[] TransformationMeshes => transformationMeshes;

    [System.Serializable]
    public class TransformationTextureSet {
        
        [SerializeField]
        private Texture2D albedo;
        [SerializeField]
        private Color color = Color.white;
        [SerializeField]
        private Texture2D normal;
        [SerializeField]
        private Texture2D specular;
        [SerializeField]
        private Texture2D ao;


        public TransformationTextureSet(Texture2D albedo, Color color = new Color(), Texture2D normal = null, Texture2D specular = null, Texture2D ao = null){
            this.albedo = albedo;
            this.color = color;
            this.normal = normal;
            this.specular = specular;
            this.ao = ao;
        }

        public Texture2D Albedo => albedo;
        public Color Color => color;
        public Texture2D Normal => normal;
        public Texture2D Specular => specular;
        public Texture2D AO => ao;
    }
    
    
    [System.Serializable]
    public class TransformationMeshSet
    {
        [SerializeField]
        private Mesh startMesh;

        [SerializeField]
        private Mesh endMesh;

        /// <summary>
        /// Seconds spent blending from the start mesh to the end mesh, followed by waitDuration
        /// seconds of pause before the next phase.
        /// </summary>
        [SerializeField]
        private float transformationDuration = 1f;

        [SerializeField]
        private float waitDuration = 0.2f;


        /// <summary>
        /// Uses the same 1 and 0.2 second defaults as the serialized fields.
        /// </summary>
        public TransformationMeshSet(Mesh startMesh, Mesh endMesh)
        {
            this.startMesh = startMesh;
            this.endMesh = endMesh;
            this.transformationDuration = 1f;
            this.waitDuration = 0.2f;
        }

        public TransformationMeshSet(Mesh startMesh, Mesh endMesh, float transformationDuration, float waitDuration)
        {
            this.startMesh = startMesh;
            this.endMesh = endMesh;
            this.transformationDuration = transformationDuration;
            this.waitDuration = waitDuration;
        }

        public Mesh StartMesh => startMesh;
        public Mesh EndMesh => endMesh;
        public float TransformationDuration => transformationDuration;
        public float WaitDuration => waitDuration;
    }
}
