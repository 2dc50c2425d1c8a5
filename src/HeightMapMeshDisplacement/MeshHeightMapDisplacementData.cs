/*
 * Serializable settings for one displaced mesh: a base mesh, a flatness level, two ignore flags,
 * and the renderer and filter it draws into. SetupInEditMode and SetObjectData store their inputs
 * and then call SetupMesh. SetupMesh gives the filter a fresh copy of the base mesh, so changes
 * made to the copy leave the base mesh untouched. Clear destroys that copy.
 */
using System;
using UnityEngine;

namespace HeightMapMeshDisplacement
{
    [Serializable]
    public class MeshHeightMapDisplacementData
    {

        public Mesh BaseMash { get { return baseMesh; } }

        public float FlatnessLevel
        {
            get
            {
                return flatnessLevel;
            }
            set
            {
                flatnessLevel = value;
            }
        }

        public bool IgnoreDisplacement { get { return ignoreDisplacement; } }

        public bool IgnoreAffectOtherDisplacement { get { return ignoreAffectOtherDisplacement; } }

        public MeshRenderer MeshRenderer { get { return targetRenderer; } }

        public MeshFilter MeshFilter { get { return targetMeshFilter; } }

        /// <summary>
        /// Reads through the renderer, so it throws until a renderer has been assigned.
        /// </summary>
        public Transform Transform { get { return targetRenderer.transform; } }

        /// <summary>
        /// Unity does not serialize properties, so this is null on a freshly deserialized instance
        /// until SetupMesh runs.
        /// </summary>
        public Mesh MeshClone { get; private set; }

        [Header("Displacement Params")]
        [SerializeField] private Mesh baseMesh;
        /// <summary>
        /// The 0 to 1 range is enforced only in the inspector; the FlatnessLevel setter accepts any
        /// value.
        /// </summary>
        [Range(0, 1)]
        [SerializeField] private float flatnessLevel;
        [ReadOnly]
        [SerializeField] private bool ignoreDisplacement;
        [ReadOnly]
        [SerializeField] private bool ignoreAffectOtherDisplacement;

        [Header("Graphic Components")]
        [ReadOnly]
        [SerializeField] private MeshRenderer targetRenderer;

        [ReadOnly]
        [SerializeField] private MeshFilter targetMeshFilter;

        public void SetupInEditMode(MeshRenderer meshRenderer, MeshFilter meshFilter)
        {
            targetRenderer = meshRenderer;
            targetMeshFilter = meshFilter;
            SetupMesh();
        }

        public void SetObjectData(Mesh baseMesh, MeshRenderer meshRenderer, MeshFilter meshFilter, float flatnessLevel, bool ignoreDisplacement, bool ignoreAffectOtherDisplacement)
        {
            this.baseMesh = baseMesh;
            this.flatnessLevel = flatnessLevel;
            this.ignoreDisplacement = ignoreDisplacement;
            this.ignoreAffectOtherDisplacement = ignoreAffectOtherDisplacement;
            targetRenderer = meshRenderer;
            targetMeshFilter = meshFilter;
            SetupMesh();
        }
        public void SetupMesh()
        {
            // Nothing is copied when displacement is ignored or there is no base mesh, so any
            // earlier copy and the filter's current mesh stay in place.
            if (ignoreDisplacement || baseMesh == null)
                return;

            if (MeshClone != null)
            {
                // Object.Instantiate adds a "(Clone)" suffix to a copy's name, so a copy made
                // below passes this check while a mesh named without the suffix is kept.
                if (MeshClone.name.Contains("(Clone)"))
                {
                    // Destroy can't be used outside play mode, so the editor path destroys the
                    // copy immediately.
                    if (Application.isPlaying)
                        GameObject.Destroy(MeshClone);
                    else
                        GameObject.DestroyImmediate(MeshClone); // for editor mode use DestroyImmediate
                }
            }
            MeshClone = GameObject.Instantiate(baseMesh);
            // Assigning sharedMesh makes the filter draw this copy directly.
            MeshFilter.sharedMesh = MeshClone;
        }

        public void Clear()
        {
            if (MeshClone != null)
                GameObject.Destroy(MeshClone);
        }
    }
}
