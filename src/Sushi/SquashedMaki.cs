/*
 * Holds a rice product's stats on a squashed maki, tints the rice mesh from those stats, and
 * carries them through save and load.
 */
using UnityEngine;

namespace Sushi
{
    public class SquashedMaki : DummyMovable
    {
        class SaveData : DummySave
        {
            public ProductPartStats riceProductPartStats;

            public override MovableSave Set(IMovable movable)
            {
                base.Set(movable);
            
                if (movable is SquashedMaki squashedMaki)
                    riceProductPartStats = squashedMaki.riceProductPartStats;

                return this;
            }
            
            public override IMovable AfterLoadMovable()
            {
                var movable = base.AfterLoadMovable();
                // Thermal areas are initialised before the stats are handed over, because
                // SetRicePartStats reads Areas[0] straight away.
                riceProductPartStats.thermalGoodness.InitAllAreas();
                if (movable is SquashedMaki squashedMaki)
                    squashedMaki.SetRicePartStats(riceProductPartStats);
                return movable;
            }
        }
        
        [SerializeField] MeshFilter riceMeshFilter;

        ProductPartStats riceProductPartStats;
        Color[] colors;
        Vector2[] uv2;

        public override void Awake()
        {
            base.Awake();
            // In Unity, reading mesh gives this filter its own mesh instance, so later writes
            // through sharedMesh touch only this object; the buffers are sized once to its vertex
            // count and reused on each call.
            var sharedMesh = riceMeshFilter.mesh;
            colors = new Color[sharedMesh.vertexCount];
            uv2 = new Vector2[sharedMesh.vertexCount];
        }

        public void SetRicePartStats(ProductPartStats riceProductPartStats)
        {
            this.riceProductPartStats = riceProductPartStats;
            int _;
            // Only the first thermal area drives the tint, and the step value written through _ is
            // passed on to BlendTexturesToTarget along with the percent.
            var blendPercent = riceProductPartStats.thermalGoodness.Areas[0].GetVisualStepPercent(out _);
            BlendablePart.BlendTexturesToTarget(colors, uv2, blendPercent, _);
            var mesh = riceMeshFilter.sharedMesh;
            mesh.colors = colors;
            mesh.uv2 = uv2;
        }
        
        public override MovableSave SaveMovable() => enabled && !SaveIsBlocked ? new SaveData().Set(this) : null;
    }
}
