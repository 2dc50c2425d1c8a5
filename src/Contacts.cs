/*
 * Perk holding a minimum star count, seven unless set otherwise.
 */
using UnityEngine;
using LanleTix;

public class Contacts : BasicPerk
{
    public int MinStars = 7;
}
