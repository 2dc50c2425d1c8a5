/*
 * Assigns filling materials to renderers pairwise by index, so the renderer list must be at least
 * as long as the material list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sushi {
    public class RolledMakiVisuals : MonoBehaviour {
        [SerializeField] private List<MeshRenderer> fillingRenderers;

        public void UpdateFillingRendersMaterials(List<Material> fillingMaterials) {
            for (int i = 0; i < fillingMaterials.Count; i++) {
                fillingRenderers[i].material = fillingMaterials[i];
            }
        }
    }
}
