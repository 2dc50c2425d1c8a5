/*
 * Adds a second switch, wired to the same on and off handlers as sw1, so water runs while either
 * switch is on, and the temperature scales the warm value by sw1's share of the combined modes.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class SinkDoubleTap : SinkTap
{
    [Header("SinkDoubleTap")]
    public Switch sw2;

    public override void Awake()
    {
        base.Awake();
        if (sw2 == null)
        {
            Debug.LogErrorFormat("[SinkDoubleTap] No sink bound!");
            return;
        }
        sw2.OnSwitchOn += Sw_OnSwitchOn;
        sw2.OnSwitchOff += Sw_OnSwitchOff;
    }

    public override bool WaterShouldRun
    {
        get
        {
            return base.WaterShouldRun || sw2.Mode > 0;
        }
    }

    protected override void ChangeTemeperature()
    {
        if (sw1.Mode + sw2.Mode == 0)
        {
            waterTemperature = 0;
        }
        else
        {
            // For example, a warm temperature of 60 with both modes at 1 gives 60 * 1 / 2 = 30,
            // which is then raised to at least the starting fluid temperature and capped at 100.
            waterTemperature = Mathf.Clamp(sw1.Mode * Constants.Me.fluidInfos.sinkWarmWaterTemperature / (sw1.Mode + sw2.Mode), Constants.Me.fluidInfos.StartingFluidsTemperature, 100);
        }

        if (fluid != null)
        {
            fluid.SetTemperature(waterTemperature);
        }
    }
}
