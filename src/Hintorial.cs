/*
 * Shows each kind of one-time hint at most once and remembers which have been shown in
 * PlayerPrefs. One action per type shows the hint, and trigger components are grouped per type so
 * they can be switched on or off together. The global config can turn raising off entirely.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class Hintorial : Singleton<Hintorial>
{
    public bool raisingEnabled = false;

    private Dictionary<HintorialType, System.Action<HintorialArgs>> events = new Dictionary<HintorialType, System.Action<HintorialArgs>>();

    private Dictionary<HintorialType, List<HintorialTrigger>> hintorialTriggers = new Dictionary<HintorialType, List<HintorialTrigger>>();

    #region Initalization

    protected override void Init()
    {
        raisingEnabled = CS.Settings.INI.GlobalConfig.GetBool("general", "hintTutorial", true);
        base.Init();
    }

    public void Register(HintorialType type, HintorialTrigger trigger)
    {
        if (!hintorialTriggers.ContainsKey(type))
        {
            hintorialTriggers.Add(type, new List<HintorialTrigger>());
        }

        hintorialTriggers[type].Add(trigger);
    }

    public void Deregister(HintorialType type, HintorialTrigger trigger)
    {
        if (!hintorialTriggers.ContainsKey(type))
        {
            return;
        }

        hintorialTriggers[type].Remove(trigger);
    }

    public void Register(HintorialType type, System.Action<HintorialArgs> action)
    {
        // Assignment replaces any earlier action for this type, so only the latest registrant is
        // called.
        events[type] = action;
    }

    public void Deregister(HintorialType type, System.Action<HintorialArgs> action)
    {
        System.Action<HintorialArgs> outAction = null;

        // The entry is removed only if it still holds this delegate, so an earlier registrant
        // cannot remove a later one.
        if (events.TryGetValue(type, out outAction) && outAction == action)
        {
            events.Remove(type);
        }
    }

    #endregion

    public bool Raise(HintorialType type, HintorialArgs args)
    {
        if (raisingEnabled && !Raised(type))
        {
            // The type is recorded before the action lookup, so a raise with no registered action
            // still uses it up, and later raises return false.
            MarkRaised(type);
            
            System.Action<HintorialArgs> action = null;

            if (events.TryGetValue(type, out action))
            {
                action(args);
                return true;
            }
        }

        return false;
    }

    public void Reset(HintorialType type)
    {
        PlayerPrefs.SetInt("Hintorial_" + type.ToString(), 0);
    }

    public void ResetAll()
    {
        foreach (HintorialType type in System.Enum.GetValues(typeof(HintorialType)))
        {
            Reset(type);
        }
    }

    public void SetTrigger(HintorialType type, bool enabled)
    {
        List<HintorialTrigger> triggers;

        if (hintorialTriggers.TryGetValue(type, out triggers))
        {
            triggers.ForEach(t => t.Enabled = enabled);
        }
    }

    #region Raised state

    public bool Raised(HintorialType type)
    {
        // A missing key reads as 0, so hints never raised count as not raised.
        return PlayerPrefs.GetInt("Hintorial_" + type.ToString()) == 1;
    }

    public void MarkRaised(HintorialType type)
    {
        // With raising disabled nothing is stored, so hints stay unseen.
        if (raisingEnabled)
        {
            PlayerPrefs.SetInt("Hintorial_" + type.ToString(), 1);
        }
    }

    #endregion
}
