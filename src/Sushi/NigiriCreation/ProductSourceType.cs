/*
 * Where a nigiri product comes from: the selected part, a spawner, or any possible source.
 */
namespace Sushi.NigiriCreation {
    
    public enum ProductSourceType {
        
        SelectedProductPart,
        FromSpawner,
        AnyPossible
    }
}
