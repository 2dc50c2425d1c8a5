/*
 * Perk holding a quest count setting, two unless set otherwise.
 */
using UnityEngine;

public class BusyDay : BasicPerk
{
    public int QuestCount = 2;
}
