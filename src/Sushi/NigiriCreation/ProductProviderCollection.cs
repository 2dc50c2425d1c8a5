/*
 * Builds one ContextProductProvider per product id from the existing parts and the spawners, and
 * serves lookups by id. Each provider receives the existing parts with its id (or an empty list)
 * and the matching spawner (or null).
 */
using System.Collections.Generic;
using System.Linq;

namespace Sushi.NigiriCreation
{
	public class ProductProviderCollection
	{
		public IEnumerable<int> ProductIds => productIdToProvider.Keys;

		private readonly Dictionary<int, ContextProductProvider> productIdToProvider = new Dictionary<int, ContextProductProvider>();

		public ProductProviderCollection(IReadOnlyList<ProductPart> existingParts, IReadOnlyList<Product> spawners)
		{
			var existingProductsDict = GetGroupedProductParts(existingParts);

			// Ids from existing parts come first, then spawner ids; a repeated id is skipped by
			// the ContainsKey check.
			foreach (var id in existingProductsDict.Keys.Concat(spawners.Select(x => x.ID)))
			{
				if (productIdToProvider.ContainsKey(id))
				{
					continue;
				}

				// Null for ids that only have existing parts; when spawners share an id, the first
				// one is used.
				var spawner = spawners.FirstOrDefault(x => x.ID == id);

				if (!existingProductsDict.TryGetValue(id, out var value))
				{
					// Ids that only have a spawner get an empty list of existing parts.
					value = new List<ProductPart>();
				}

				var provider = new ContextProductProvider(id, value, spawner);
				productIdToProvider.Add(id, provider);
			}
		}

		private Dictionary<int, List<ProductPart>> GetGroupedProductParts(IReadOnlyList<ProductPart> existingParts)
		{
			return existingParts.GroupBy(x => x.ID)
				.ToDictionary(
					grouping => grouping.Key,
					grouping => grouping.ToList());
		}

		public ContextProductProvider GetProvider(int productId)
		{
			// Throws KeyNotFoundException for an unknown id; use TryGetProvider when the id may be
			// missing.
			return productIdToProvider[productId];
		}

		public bool TryGetProvider(int productId, out ContextProductProvider result)
		{
			return productIdToProvider.TryGetValue(productId, out result);
		}

		public bool CanGetOrCreateProduct(int productId)
		{
			if (TryGetProvider(productId, out var provider))
			{
				return provider.CanGetOrCreateInstance();
			}

			// An unknown id counts as unavailable.
			return false;
		}
	}
}
