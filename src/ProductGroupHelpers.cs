/*
 * Builds a forest of product groups from the child lists on each ProductGroup asset, and finds the
 * root group that a product id comes from. BuildHierarchy maps every child to its single parent
 * and treats groups that no one lists as a child as roots. It then wraps each root and its
 * descendants in ProductGroupHierarchyNode objects, recursively. ProductGroupHierarchy indexes
 * every node by group id, so TryGetBaseProduct can climb parent links from any id to its root.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public static class ProductGroupHelpers
{
    public static ProductGroupHierarchy BuildHierarchy(IReadOnlyList<ProductGroup> productGroups)
    {
        var childProdToParent = BuildProductGroupToParentMap(productGroups);
        var rootProducts = new List<ProductGroupHierarchyNode>();

        foreach (var productGroup in productGroups)
        {
            // Only groups that no listed group names as a child become roots. Child groups are
            // still reached through CreateNode's recursion, even ones absent from the input list.
            if (!childProdToParent.ContainsKey(productGroup))
            {
                var node = CreateNode(productGroup, null);
                rootProducts.Add(node);
            }
        }

        return new ProductGroupHierarchy(rootProducts);
    }

    /// <summary>
    /// Each child may have only one parent. A second parent is logged, and Dictionary.Add then
    /// throws ArgumentException for the repeated key.
    /// </summary>
    static Dictionary<ProductGroup, ProductGroup> BuildProductGroupToParentMap(IReadOnlyList<ProductGroup> productGroups)
    {
        var dict = new Dictionary<ProductGroup, ProductGroup>();
        foreach (var parent in productGroups)
        {
            foreach (var child in parent.Children)
            {
                if (dict.ContainsKey(child))
                {
                    Debug.LogError($"{child.name} is a child of the {dict[child].name}." +
                        $"Can't set it as a child of the {parent.name}");
                }
                dict.Add(child, parent);

            }
        }
        return dict;
    }

    static ProductGroupHierarchyNode CreateNode(ProductGroup productGroup, ProductGroupHierarchyNode parent)
    {
        var childNodes = new List<ProductGroupHierarchyNode>();
        // The node is built around the still-empty list, so children created below can point back
        // to it as their parent. The list is filled afterwards through the shared reference.
        var newNode = new ProductGroupHierarchyNode(productGroup, parent, childNodes);
        foreach (var child in productGroup.Children)
        {
            childNodes.Add(CreateNode(child, newNode));
        }
        return newNode;
    }

    /// <summary>
    /// Delegates to the hierarchy held by the game's product configuration.
    /// </summary>
    public static bool TryGetBaseProduct(int sourceProductId, out int baseProductId) =>
        Game.Configurations.Common.Products.ProductGroupHierarchy.TryGetBaseProduct(sourceProductId, out baseProductId);

}

public class ProductGroupHierarchy
{
    public IReadOnlyList<ProductGroupHierarchyNode> RootNodes { get; }
    Dictionary<int, ProductGroupHierarchyNode> productIdToHierarchyNodeMap = new Dictionary<int, ProductGroupHierarchyNode>();

    public ProductGroupHierarchy(IReadOnlyList<ProductGroupHierarchyNode> rootNodes)
    {
        RootNodes = rootNodes;
        foreach (var node in rootNodes)
            InsertToMap(node);

        void InsertToMap(ProductGroupHierarchyNode node)
        {
            // Ids must be unique across the whole tree. A repeated id is logged, and the Add that
            // follows throws for the duplicate key.
            if (productIdToHierarchyNodeMap.ContainsKey(node.ProductGroup.id))
            {
                Debug.LogError($"Fatal! Duplicated ProductGroup id {node.ProductGroup.id}. " +
                    $"First in {node.ProductGroup.name}. " +
                    $"Second in {productIdToHierarchyNodeMap[node.ProductGroup.id].ProductGroup.name}");
            }

            productIdToHierarchyNodeMap.Add(node.ProductGroup.id, node);

            foreach (var childNode in node.Children)
                InsertToMap(childNode);
        }
    }

    /// <summary>
    /// Method finds the mother product (the product ultimately used to create the item with the given ID).
    /// The mother product are the one from which the given item is created.
    /// Products that are base products themselves return the same ID.
    /// </summary>
    /// <param name="productId">ID for which the basic food is needed to be determined</param>
    /// <param name="baseProductId">The result ID which is a mother cotm to the first source productID</param>
    public bool TryGetBaseProduct(int productId, out int baseProductId)
    {
        // Unknown ids report false with -1. Otherwise the parent chain is followed to the root: if
        // group 10 lists 11 as a child and 11 lists 12, asking for 12 yields 10, and asking for 10
        // yields 10.
        if (!productIdToHierarchyNodeMap.ContainsKey(productId))
        {
            baseProductId = -1;
            return false;
        }

        var node = productIdToHierarchyNodeMap[productId];
        while (node.Parent != null)
            node = node.Parent;

        baseProductId = node.ProductGroup.id;
        return true;
    }
}

public class ProductGroupHierarchyNode
{
    public ProductGroup ProductGroup { get; }
    public ProductGroupHierarchyNode Parent { get; }
    public IReadOnlyList<ProductGroupHierarchyNode> Children { get; }

    public ProductGroupHierarchyNode(ProductGroup productGroup, ProductGroupHierarchyNode parent, IReadOnlyList<ProductGroupHierarchyNode> children)
    {
        Parent = parent;
        ProductGroup = productGroup;
        Children = children;
    }
}
