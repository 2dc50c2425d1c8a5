/*
 * Scene query helpers for containers: they find every Container in the scene, filter containers by
 * ID, and collect the product parts inside a container.
 */
using System.Collections.Generic;
using System.Linq;

namespace CS.CookingSchool
{
    public static class CookSchoolUtils
    {
#region Containers
        public static List<ProductPart> GetProductPartsOfIdsFromContainer(Container container, int[] acceptedProducts)
        {
            var productParts = container.MovablesRecursive
                .Where(x => x is ProductPart)
                .Select(x => x as ProductPart).ToList();
            // An empty ID array means no filter: [] keeps every product part, while [3] keeps only
            // the parts whose ID is 3.
            if (acceptedProducts.Length > 0)
            {
                productParts = productParts.Where(x => acceptedProducts.Contains(x.ID)).ToList();
            }

            return productParts;
        }

        public static IEnumerable<Container> FindContainers()
        {
            var allContainers = UnityEngine.Object.FindObjectsOfType<Container>();
            return allContainers;
        }

        public static IEnumerable<Container> FindContainersOfIds(int[] acceptedContainers)
        {
            var allContainers = UnityEngine.Object.FindObjectsOfType<Container>();
            // The result is filtered lazily, so the ID test runs when the result is enumerated,
            // against the array's contents at that time.
            return allContainers.Where(x => acceptedContainers.Contains(x.id));
        }

        public static Container FindContainerOfIds(int[] acceptedContainers)
        {
            var allContainers = UnityEngine.Object.FindObjectsOfType<Container>();
            return allContainers.Where(x => acceptedContainers.Contains(x.id)).FirstOrDefault();
        }
#endregion
    }
}
