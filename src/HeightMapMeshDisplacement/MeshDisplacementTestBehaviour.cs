/*
 * Edit-mode test component that makes sure it has displacement data and binds that data to its own
 * MeshRenderer and MeshFilter. It does this on Awake, which ExecuteInEditMode also runs in the
 * editor, and again from the Reset Object context menu, which rebuilds the mesh copy with the same
 * steps.
 */
using UnityEngine;

namespace HeightMapMeshDisplacement
{
    [ExecuteInEditMode]
    public class MeshDisplacementTestBehaviour : MonoBehaviour
    {
        public MeshHeightMapDisplacementData Data
        {
            get { return meshData; }
        }

        [SerializeField] private MeshHeightMapDisplacementData meshData;

        private void Awake()
        {
            if (meshData == null)
            {
                meshData = new MeshHeightMapDisplacementData();
            }
            meshData.SetupInEditMode(GetComponent<MeshRenderer>(), GetComponent<MeshFilter>());
        }

        [ContextMenu("Reset Object")]
        void ResetObject()
        {
            if (meshData == null)
            {
                meshData = new MeshHeightMapDisplacementData();
            }
            meshData.SetupInEditMode(GetComponent<MeshRenderer>(), GetComponent<MeshFilter>());
        }
    }
}
