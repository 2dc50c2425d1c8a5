/*
 * Default cream component: it stores the cream data passed to Initialize, and Execute and Bake do
 * nothing. MeshFilter and MeshRenderer are never assigned here, so they stay null unless a
 * subclass overrides them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Baking.Cream
{
    public abstract class BaseCreamComponent : MonoBehaviour, ICreamComponent
    {
        public CreamDataDefinitionInstance CreamData { get; private set; }
        public virtual UnityEngine.MeshFilter MeshFilter { get; }
        public virtual UnityEngine.MeshRenderer MeshRenderer { get; }
        public System.Action<ICreamComponent, Transform> OnCreateRequest { get; set; }
        public virtual CreamShapeType CreamShapeType => CreamShapeType.Line;

        public virtual void Initialize(CreamDataDefinitionInstance creamData) => CreamData = creamData;

        public virtual void Execute(Vector3 point, Transform parent)
        { }

        public virtual void Bake(List<ICreamComponent> creamComponentsCollection, Cake cake)
        { }
    }
}
