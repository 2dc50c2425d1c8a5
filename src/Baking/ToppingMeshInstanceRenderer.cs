/*
 * Render data that tags mesh instances with a topping id, plus a renderer specialised for that
 * data.
 */
using UnityEngine;

namespace Baking
{
    [System.Serializable]
    public class ToppingMeshInstanceRenderData : Rendering.MeshInstanceRenderData
    {
        public int ToppingID { get; private set; }

        public ToppingMeshInstanceRenderData() : base()
        {
            // -1 marks data built without a topping id.
            ToppingID = -1;
        }

        public ToppingMeshInstanceRenderData( int toppingID ) : base()
        {
            ToppingID = toppingID;
        }
    }
    
    public class ToppingMeshInstanceRenderer : Rendering.MeshInstanceRenderer<ToppingMeshInstanceRenderData>
    {
    }
}
