namespace RecipesComponentData {
    /// <summary>
    /// Custom is 0 and the default; Other is last.
    /// </summary>
    public enum IdType
    {
        Custom,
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
