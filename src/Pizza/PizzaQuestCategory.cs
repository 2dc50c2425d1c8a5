namespace Pizza {
    /// <summary>
    /// Base is 0 and the default category.
    /// </summary>
    public enum PizzaQuestCategory
    {
        Base, Quality, Quantity, Speed
    }
}
