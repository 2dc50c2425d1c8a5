namespace Pizza {
    /// <summary>
    /// Base is 0 and the default category. Invalid marks a quest outside every category.
    /// </summary>
    public enum PizzaQuestCategory
    {
        Invalid = -1,
        Base, Quality, Quantity, Speed
    }
}
