/// <summary>
/// Settings for one Christmas dinner session: its game time, its guest count, and whether perk
/// selection and the tutorial are shown; the setters are private, so the values are fixed at
/// construction.
/// </summary>
public class ChristmasDinnerData
{
    public float GameTime { get; private set; }
    public int GuestsNumber { get; private set; }
    public bool ShowPerkSelection { get; private set; }
    public bool ShowTutorial { get; private set; }

    public ChristmasDinnerData(float gameTime, int guestsNumber, bool showPerkSelection, bool showTutorial)
    {
        GameTime = gameTime;
        GuestsNumber = guestsNumber;
        ShowPerkSelection = showPerkSelection;
        ShowTutorial = showTutorial;
    }
}
