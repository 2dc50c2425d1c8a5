/*
 * Builds cream components from the prefabs held in the cream data definition. The line or shape
 * kind is chosen by a generic argument, by the runtime type of an existing component, or by a type
 * name. Each overload instantiates through that component type's own Factory under the given
 * parent, then calls Initialize with the cream data before returning it.
 */
using UnityEngine;

namespace Baking.Cream
{
    public class CreamComponentsFactory
    {
        public ICreamComponent Create<T>(CreamDataDefinitionInstance creamData, Transform parent) where T : ICreamComponent
        {
            ICreamComponent creamComponent = null;

            // The type match is exact, so a subclass of LineCreamComponent or ShapeCreamComponent
            // matches neither branch.
            if (typeof(T) == typeof(LineCreamComponent))
                creamComponent = LineCreamComponent.Factory.Create(creamData.CreamDataDefinition.LineCreamComponent, parent);
            if (typeof(T) == typeof(ShapeCreamComponent))
                creamComponent = ShapeCreamComponent.Factory.Create(creamData.CreamDataDefinition.ShapeCreamComponent, parent);

            creamComponent.Initialize(creamData);
            return creamComponent;
        }

        public ICreamComponent Create(ICreamComponent creamComponentType, CreamDataDefinitionInstance creamData, Transform parent)
        {
            ICreamComponent creamComponent = null;

            // Only the runtime type of the passed component matters; its data is not copied into
            // the new one.
            if (creamComponentType.GetType() == typeof(LineCreamComponent))
                creamComponent = LineCreamComponent.Factory.Create(creamData.CreamDataDefinition.LineCreamComponent, parent);
            if (creamComponentType.GetType() == typeof(ShapeCreamComponent))
                creamComponent = ShapeCreamComponent.Factory.Create(creamData.CreamDataDefinition.ShapeCreamComponent, parent);

            creamComponent.Initialize(creamData);
            return creamComponent;
        }

        public ICreamComponent Create(string creamComponentTypeName, CreamDataDefinitionInstance creamData, Transform parent)
        {
            ICreamComponent creamComponent = null;

            // The name is compared with the short class name, for example "LineCreamComponent",
            // with no namespace.
            if (creamComponentTypeName == typeof(LineCreamComponent).Name)
                creamComponent = LineCreamComponent.Factory.Create(creamData.CreamDataDefinition.LineCreamComponent, parent);
            if (creamComponentTypeName == typeof(ShapeCreamComponent).Name)
                creamComponent = ShapeCreamComponent.Factory.Create(creamData.CreamDataDefinition.ShapeCreamComponent, parent);

            creamComponent.Initialize(creamData);
            return creamComponent;
        }
    }
}
