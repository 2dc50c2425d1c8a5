/*
 * Mesh effect that writes the overlay amount into the x of every UI vertex's uv2 for the shader to
 * read. The HelpBox notes that this requires a matching shader and TexCoord2 enabled on the
 * canvas. Changing Value marks the graphic's vertices dirty, so ModifyMesh runs again with the new
 * amount.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CS.GUI
{
    public class ImageColorOverlayEffect : BaseMeshEffect
    {
        #region Variables
        [SerializeField]
        [HelpBox("Attached image should use UIColorOverride shader. Parent canvas should enable TexCoord2 channel.")]
        [Range(0f, 1f)]
        private float overlayAmount;
        #endregion

        #region Properties
        public float Value
        {
            get => overlayAmount;
            set
            {
                // An unchanged value returns early and avoids a mesh rebuild.
                if (overlayAmount == value)
                {
                    return;
                }

                overlayAmount = value;
                if (graphic != null)
                {
                    graphic.SetVerticesDirty();
                }
            }
        }
        #endregion

        #region Methods
        public override void ModifyMesh(VertexHelper vh)
        {
            // While the effect is inactive, the vertices keep whatever the graphic produced.
            if (!IsActive())
            {
                return;
            }

            UIVertex vertex = new UIVertex();
            for (int i = 0; i < vh.currentVertCount; i++)
            {
                vh.PopulateUIVertex(ref vertex, i);
                // Only x carries the amount; y is fixed at 0.
                vertex.uv2 = new Vector2(overlayAmount, 0);

                vh.SetUIVertex(vertex, i);
            }
        }
        #endregion
    }
}
