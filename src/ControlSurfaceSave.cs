/*
 * Control surface save type that, after loading, defers entirely to InSceneDummyMovableSave.
 */
using UnityEngine;

public class ControlSurfaceSave : InSceneDummyMovableSave
{
    public override IMovable AfterLoadMovable()
    {
        return base.AfterLoadMovable();
    }
}
