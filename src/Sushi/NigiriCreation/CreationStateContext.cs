/*
 * Bundles a nigiri creation stand with its product providers into one immutable object that can be
 * passed as a single argument.
 */
namespace Sushi.NigiriCreation {
    public class CreationStateContext {
        public NigiriCreationStand Stand { get; }
        public ProductProviderCollection Products { get; }

        public CreationStateContext(NigiriCreationStand stand, ProductProviderCollection products) {
            Stand = stand;
            Products = products;
        }
    }
}
