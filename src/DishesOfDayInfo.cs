/*
 * Serializable pairing of a minimum recipe count with a dishes-of-day spawn count.
 */
using UnityEngine;
using System;

[Serializable]
public class DishesOfDayInfo 
{
    public int recipesMin;

    public int dishesOfDaySpawns;
}
