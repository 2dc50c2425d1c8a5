/*
 * A quest condition that passes when the assigned window's full visibility matches the serialized
 * active flag, whether that flag is true or false.
 */
using CS.GUI;
using CS.Quests;
using UnityEngine;

public class CSQCWindowVisible : CSQuestCondition
{
    [SerializeField] private GUIGenericWindow windowToCheck;
    [SerializeField] private bool active;
    public override void Apply()
    {
        base.Apply();
    }

    public override bool Check()
    {
        return windowToCheck.FullyVisible == active;
    }
}
