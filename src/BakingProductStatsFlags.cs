/*
 * A Unity-serializable pairing of a product ID with a list of string flags, exposed through
 * read-only properties.
 */
using System.Collections.Generic;
using UnityEngine;
[System.Serializable]
public class BakingProductStatsFlags
{
    [SerializeField]
    int productID;

    [SerializeField]
    List<string> flags = new List<string>();

    public BakingProductStatsFlags()
    {
        
    }

    public BakingProductStatsFlags(int id, List<string> flagsToSet)
    {
        productID = id;
        // Stores the caller's list object itself, so later changes to that list show up through
        // Flags.
        flags = flagsToSet;
    }

    public int ProductID => productID;
    public List<string> Flags => flags;
}
