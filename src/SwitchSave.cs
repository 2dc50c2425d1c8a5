/*
 * Save record for a switch tool: Set captures its mode, id and sometimes a rotation, and AfterLoad
 * finds the switch by id, restores them, then calls AfterLoadSwitch so subclasses can restore
 * more.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class SwitchSave : ISavePack
{
    public bool IsBakingOrPizza => LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Baking) || LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Pizza);
    
    public int mode;
    public int switchId;
    public Quaternion localRotation;

    public virtual SwitchSave Set(Switch sw)
    {
        mode = sw.Mode;
        switchId = sw.id;

        // The rotation is saved only when the game state has the Baking or Pizza flag and the
        // switch names a transform to save.
        if (IsBakingOrPizza && sw.TransformRotateSaveFor != null)
        {
            localRotation = sw.TransformRotateSaveFor.localRotation;
        }

        return this;
    }


    public virtual void AfterLoad()
    {
		Tool tool = Game.KitchenServices.Tools.GetNonZeroTool(switchId, false);
        if (tool != null)
        {
            Switch sw = tool as Switch;
            if (sw != null)
            {
                sw.Mode = mode;

                // The flag is checked again at load time, so a rotation is restored only if that
                // state also holds when loading.
                if(IsBakingOrPizza && sw.TransformRotateSaveFor != null)
                {
                    sw.TransformRotateSaveFor.localRotation = localRotation;
                }

                AfterLoadSwitch(tool as Switch);
            }
        }
    }
    protected virtual void AfterLoadSwitch(Switch sw)
    {
    }

    public void BeforeSave() { }

    public bool BinaryData(out int id, out byte[] data)
    {
        id = int.MinValue;
        data = null;
        return false;
    }

    public void DeserializeBinary(Dictionary<int, byte[]> data) { }
}
