/*
 * Recreates a saved tool from its asset id and transform values, logging an error and returning
 * null when creation fails.
 */
using UnityEngine;

public class ToolSave : MovableSave
{
    public override IMovable AfterLoadMovable()
    {
        Tool tool = Game.KitchenServices.ObjectsFactory.CreateTool(assetId, position, rotation, scale, false);
        if (tool == null)
        {
            Debug.LogError($"LOAD: Missing Tool {movableId} {assetId}");
        }
        return tool as IMovable;
    }
}
