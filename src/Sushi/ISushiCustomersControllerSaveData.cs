namespace Sushi
{
    /// <summary>
    /// Saved state of one customers controller; each controller type keeps its own data class and
    /// checks on load that it was given that class.
    /// </summary>
    public interface ISushiCustomersControllerSaveData
    {
    }
}
