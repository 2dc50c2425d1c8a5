/// <summary>
/// Plain holder for the values used to spawn one guest at a seat.
/// </summary>
public class ChristmasDinnerGuestCreationData
{
    public int GuestID { get; set; }
    public int PreferredProductID { get; set; }
    public ChristmasDinnerGuestSeat Seat { get; set; }
    public Recipe Recipe { get; set; }
}
