namespace Pizza
{
    /// <summary>
    /// Grade of one pizza score, equal to its number of stars.
    /// </summary>
    public enum GradeClassification
    {
        Failed = 0,
        Bronze = 1,
        Silver = 2,
        Gold = 3,
    }
}
