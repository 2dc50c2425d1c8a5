/*
 * Kinds of transformable object; the first four names match QIBuyTarget, with InfiniteProduct
 * added.
 */
namespace ProductsTransformation {
    public enum ObjectType
    {
        Product,
        Container,
        Tool,
        DummyMovable,
        InfiniteProduct
    }
}
