/*
 * Serializable save data for a filling decoration tool, extending the tool save with the current
 * capacity and the product ID. Set copies both from the live tool after the base data is set.
 * AfterLoadMovable writes both back after the base restores the object.
 */
using Baking;
using System;

[Serializable]
public class FillingDecorationToolSave : ToolSave
{
    public float CurrentCapacity = 0;
    public int ProductID = -1;
    public override MovableSave Set(IMovable movable)
    {
        base.Set(movable);
        // When the movable is not a FillingDecorationTool, the defaults 0 and -1 are saved.
        if (movable is FillingDecorationTool tool)
        {
            CurrentCapacity = tool.CurrentCapacity;
            ProductID = tool.ProductID;
        }
        return this;
    }

    public override IMovable AfterLoadMovable()
    {
        var tool = base.AfterLoadMovable() as FillingDecorationTool;
        if (tool != null)
        {
            tool.CurrentCapacity = CurrentCapacity;
            tool.ProductID = ProductID;
        }
        return tool;
    }
}
