/*
 * Kinds of id; None is an alias of Custom and both are 0, so converting 0 to a string may give
 * either name.
 */
namespace RecipesComponentData {
    public enum IdType
    {
        Custom,
        None = Custom,
        Recipe,
        Product,
        Component,
        Desc,
        Tool,
        Container,
        Stand,
        Other
    }
}
