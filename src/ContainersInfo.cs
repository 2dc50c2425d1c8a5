using System;

/// <summary>
/// Ids of the containers that code spawns by id, set in the inspector.
/// </summary>
[Serializable]
public class ContainersInfo
{
    public int PlateID;
}
