/// <summary>
/// Once-per-day perk that opens the kitchen dish analyzer window for a recipe and marks itself
/// used.
/// </summary>
public class DishAnalyzerPerk : OncePerDayPerk
{
    public void Execute(Recipe r)
    {
        CS.GUI.GUIKitchen.Me.dishAnalyzerWindow.OpenWindow(r);
        PerkUsed();
    }
}
