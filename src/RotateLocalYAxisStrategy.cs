using System;

/// <summary>
/// Class that handles rotating a game object around its local Y Axis
/// </summary>
public class RotateLocalYAxisStrategy : BaseContextStrategy
{

    /// <summary>
    /// Method to execute the instance
    /// </summary>
    /// <param name="srcData">ContextObjectData</param>
    /// <param name="destData">ContextObjectData</param>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        MovableBackup movableBackup = SrcData.GetComponent<MovableBackup>();

        if (movableBackup != null && movableBackup.children !=  null && movableBackup.children.Count > 0)
        {
            // Only the first child is turned, half a turn about its own up axis.
            movableBackup.children[0].Rotate(UnityEngine.Vector3.up, 180, UnityEngine.Space.Self);
        }

        Initialize(true);
        return this;
    }
}
