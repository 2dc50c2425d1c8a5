/*
 * Saves the TV through InSceneDummyMovableSave, by its pose and unique id.
 */
using UnityEngine;
using UnityEngine.Video;

public class MovableTV : DummyMovable
{
    public override MovableSave SaveMovable()
    {
        return InSceneDummyMovableSave.Set(this);
    }
}
