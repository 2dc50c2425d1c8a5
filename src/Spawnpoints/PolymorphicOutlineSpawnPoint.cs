using UnityEngine;
using LanleTix;

namespace Spawnpoints
{
    /// <summary>
    /// Spawn point whose hover outline can take on the shape of the item in the player's hand, so
    /// the outline previews what would be placed.
    /// </summary>
    public class PolymorphicOutlineSpawnPoint : SpawnPoint
    {
        [Tooltip("Tick this if you want to adjust the mesh for outline dynamically")]
        [SerializeField]
        private bool useMeshInHandForOutline = true;

        [Tooltip("Add this reference if you want to adjust the mesh for outline dynamically")]
        [SerializeField]
        private MeshFilter meshForOutline;

        private Mesh generatedOutlineMesh;

        /// <summary>
        /// A missing MeshFilter only logs a warning. RefreshMeshForOutline then returns early, so
        /// the outline keeps its static mesh.
        /// </summary>
        public override void Awake()
        {
            base.Awake();

            // Check that configuration is valid
            if (useMeshInHandForOutline && meshForOutline == null)
            {
                Debug.LogWarning(
                    $"{nameof(SlotSpawnPoint)} on {name} is configured to adjust outline mesh dynamically," +
                    " but doesn't have a MeshFilter reference setup.");
            }
        }

        /// <summary>
        /// The outline mesh is rebuilt before the base hover runs, so the base hover shows the
        /// current held item's shape rather than a stale one.
        /// </summary>
        public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
        {
            // In case if previously registered movable when the slot had moved outline, we want to update it immediately without clicks or hovers
            RefreshMeshForOutline();

            base.OnHover(over, beforeClick, lookForRange);
        }
        
        /// <summary>
        /// Does nothing when the feature is off, when no MeshFilter is assigned, or when the player
        /// holds nothing. In those cases the previous outline mesh stays.
        /// </summary>
        public void RefreshMeshForOutline()
        {
            if (!useMeshInHandForOutline || meshForOutline == null)
            {
                return;
            }

            IMovable movableInHand = Player.Me.ActiveMovable;
            
            if (movableInHand.IsNull())
            {
                return;
            }

            if (generatedOutlineMesh != null)
            {
                Destroy(generatedOutlineMesh);
            }

            generatedOutlineMesh = GetMeshForOutline(movableInHand);
            meshForOutline.mesh = generatedOutlineMesh;
        }

        /// <summary>
        /// Builds one combined mesh from every MeshFilter and SkinnedMeshRenderer under the
        /// movable. Each part is placed by its localToWorldMatrix while the root is temporarily at
        /// the origin with no rotation, so the result is expressed relative to the movable's root.
        /// </summary>
        private static Mesh GetMeshForOutline(IMovable movableInHand)
        {
            // For efficiency we'll want to combine meshes from all Renderers in the Movable hierarchy
            // Combining is recommended with Transforms from root of movable. To get proper bounds for outline later.
            // To get Transforms positions from root we need to zero that up
            Vector3 movablePositionOriginal = movableInHand.gameObject.transform.position;
            // The original pose is saved first because it is overwritten below and restored before
            // returning.
            Quaternion movableRotationOriginal = movableInHand.gameObject.transform.rotation;
            movableInHand.gameObject.transform.position = Vector3.zero;
            movableInHand.gameObject.transform.rotation = Quaternion.identity;

            // Gather all available meshes from movable and its hierarchy
            MeshFilter[] meshFilters = movableInHand.gameObject.GetComponentsInChildren<MeshFilter>();
            SkinnedMeshRenderer[] skinnedMeshRenderers =
                movableInHand.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();

            // The MeshFilter entries fill the first part of the array. Skinned entries are offset
            // by meshFilters.Length; for example, 2 filters and 1 skinned renderer give indices 0
            // and 1, then 2.
            var combine = new CombineInstance[meshFilters.Length + skinnedMeshRenderers.Length];

            // First go through MeshFilters
            for (int i = 0; i < meshFilters.Length; i++)
            {
                combine[i].mesh = meshFilters[i].sharedMesh;
                combine[i].transform = meshFilters[i].transform.localToWorldMatrix;
            }

            // Then SkinnedMeshRenderers
            for (int i = 0; i < skinnedMeshRenderers.Length; i++)
            {
                // Bake skinned mesh to first write current state into the mesh (the pose)
                Mesh bakedMesh = new Mesh();

                // Baking captures the current animated pose. The skinned renderer's shared mesh
                // would give only the bind pose.
                skinnedMeshRenderers[i].BakeMesh(bakedMesh);

                combine[meshFilters.Length + i].mesh = bakedMesh;
                combine[meshFilters.Length + i].transform = skinnedMeshRenderers[i].transform.localToWorldMatrix;
            }

            // Now that we have the combined list, make a new Mesh from it and use it for hover outline
            Mesh finalMesh = new Mesh();
            // Merged into a single submesh with transforms applied and no lightmap data, since the
            // result is used only for outline shape.
            finalMesh.CombineMeshes(combine, true, true, false);

            for (int i = 0; i < skinnedMeshRenderers.Length; i++)
            {
                Destroy(combine[meshFilters.Length + i].mesh);
            }

            // Restore original Movable position
            movableInHand.gameObject.transform.position = movablePositionOriginal;
            movableInHand.gameObject.transform.rotation = movableRotationOriginal;

            return finalMesh;
        }
    }
}
