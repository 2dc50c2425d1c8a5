/*
 * Holds the mesh filter and renderer of a combined cream object, cached once in Awake and null
 * before it runs. It also stores the cream type and shape type the object was built from.
 */
using UnityEngine;

namespace Baking.Cream
{
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(MeshRenderer))]
    public class CombinedCreamComponent : MonoBehaviour, ICombinedCreamComponent
    {
        public GameObject GameObject => gameObject;
        public MeshFilter MeshFilter { get; private set; }
        public MeshRenderer MeshRenderer { get; private set; }
        public CreamType BaseCreamType { get; set; }
        public CreamShapeType BaseCreamShapeType { get; set; }

        private void Awake()
        {
            MeshFilter = GetComponent<MeshFilter>();
            MeshRenderer = GetComponent<MeshRenderer>();
        }
    }
}
