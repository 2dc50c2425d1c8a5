/*
 * Saves a scene-placed DummyMovable as its pose and unique id. On load, it finds the live scene
 * object with that id and moves it back to the saved pose.
 */
using System;
using System.Linq;

using UnityEngine;

public class InSceneDummyMovableSave : MovableSave
{
    public int uniqueIDSave;

    public static InSceneDummyMovableSave Set(DummyMovable movable)
    {
        return new InSceneDummyMovableSave
        {
            position = movable.transform.position,
            rotation = movable.transform.rotation,
            uniqueIDSave = movable.UniqueId
        };
    }
    public override IMovable AfterLoadMovable()
    {
        var all = UnityEngine.Object.FindObjectsOfType<DummyMovable>().ToList();
        var movable = all.FirstOrDefault(d => d.UniqueId == uniqueIDSave);

        if (movable != null)
        {
            movable.transform.position = position;
            movable.transform.rotation = rotation;
            return movable;
        }
        // Returns null when no object in the scene carries the saved id, so nothing is restored.
        return null;
    }
}
