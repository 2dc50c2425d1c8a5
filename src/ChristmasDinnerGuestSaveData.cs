/*
 * Serializable snapshot of one guest for the guests manager's save pack; -1 marks a guest with no
 * seat or no recipe.
 */
using System;

[Serializable]
public class ChristmasDinnerGuestSaveData
{
    public int GuestID;
    public int PreferredProductID;
    public int SeatID;
    public int RecipeGlobalID;

    public void Set(ChristmasDinnerGuest guest)
    {
        GuestID = guest.ID;
        PreferredProductID = guest.PreferredProductID;
        
        SeatID = guest.Seat != null ? guest.Seat.ID : -1;
        RecipeGlobalID = guest.Recipe != null ? guest.Recipe.globalId : -1;
    }
}
