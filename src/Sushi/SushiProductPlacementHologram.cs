/*
 * Shows or hides a placement hologram by toggling its whole GameObject, and swaps the mesh its
 * MeshFilter renders.
 */
using UnityEngine;


namespace Sushi
{
    public class SushiProductPlacementHologram : MonoBehaviour
    {
        [SerializeField] private MeshFilter meshFilter;

        public void UpdateHologramVisibility(bool enabled)
        {
            gameObject.SetActive(enabled);
        }

        public void UpdateHologramMesh(Mesh meshToAssign)
        {
            meshFilter.mesh = meshToAssign;
        }
    }
}
