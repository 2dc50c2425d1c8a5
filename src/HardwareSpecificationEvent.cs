/*
 * Reports the machine's hardware when the parameterless Initialize is called. The GPU and CPU
 * names are each paired with a tier ID from SpecificationPresets, which is -1 when no preset
 * matches. The event also carries the operating system string, the system memory paired with its
 * rounded-up ceiling, and the game version. Initialize(object) throws, so no outside data is
 * accepted.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HardwareSpecificationEvent : AnalyticsEvent, IAnalyticsEvent
{
    private AnalyticsEventData eventData;

    public void Initialize()
    {
        // Entries with two values send the derived bucket first and the raw SystemInfo reading
        // second. For example, 12000 MB of memory is sent as 12288 and 12000.
        eventData = new AnalyticsEventData()
        {
            AnalyticsKey = "HardwareSpecification",
            DeltaDNAKey = "hardwareSpecification",

            Data = new Dictionary<string[], object[]>()
            {
                { new string[] { "graphics_device_name", "graphicsDeviceName" }, new object[] { SpecificationPresets.GetPresetID(SystemInfo.graphicsDeviceName, SpecificationPresetType.GPU), SystemInfo.graphicsDeviceName } },
                { new string[] { "processor_type", "processorType" }, new object[] { SpecificationPresets.GetPresetID(SystemInfo.processorType, SpecificationPresetType.CPU), SystemInfo.processorType } },
                { new string[] { "operating_system", "opSystem" }, new object[] { SystemInfo.operatingSystem } },
                { new string[] { "system_memory_size", "systemMemory" }, new object[] { SpecificationPresets.GetMemoryCeiling(SystemInfo.systemMemorySize), SystemInfo.systemMemorySize } },
                { new string[] { "game_version", "gameVersion" }, new object[] { VersionCheck.Version } }
            }
        };
    }

    public void Initialize(object value)
    {
        throw new NotSupportedException();
    }

    public void Send(AnalyticsEventType analyticsEventType = AnalyticsEventType.All, Action callback = null)
    {
        SendEvent(eventData, analyticsEventType, callback);
    }
}
