/*
 * Container check that also requires a skewer in the container, and it replaces the base check
 * entirely. It checks skewer products, then container fluids and products with the default fluid
 * quantity and taste settings, then skewer thermals and tastes. Each stage runs only if the
 * previous one passed, and the base's containerIDs filter is not applied.
 */
using CS;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSQCShelterSpawnPointHasContainerWithSkewer : CSQCShelterSpawnPointHasContainer
    {
        [SerializeField] protected CSShelterExtensions.ProductWithQuantity[] productsOnSkewerQuantity;
        protected override bool CheckContainer(Container container)
        {
            bool containerHasSkewerWithProducts = container.ContainerHasSkewerWithProducts(productsOnSkewerQuantity) &&
                                                  container.ContainerHasFluidsAndProducts(fluidsQuantity, productsQuantity);
            bool containerHasSkewerWithThermals = containerHasSkewerWithProducts && container.ContainerHasSkewerWithThermals(productThermals);
            bool containerHasSkewerWithTastes = containerHasSkewerWithThermals && container.ContainerHasSkewerWithTastes(productTastes);
            return containerHasSkewerWithTastes;
        }
    }
}
