/*
 * Saves only the child index of a fractured dummy on top of the base movable data. Loading returns
 * null, so MovableSave.AfterLoad only registers the id and then stops.
 */
using UnityEngine;

public class FracturedSave : MovableSave
{
    public int childIndex;

    public override MovableSave Set(IMovable movable)
    {
        base.Set(movable);

        // This is a direct cast, so any other movable type throws InvalidCastException here.
        FracturedDummyMovable fracturedMovable = (FracturedDummyMovable)movable;
        childIndex = fracturedMovable.childId;

        return this;
    }

    public override IMovable AfterLoadMovable()
    {
        return null;
    }

}
