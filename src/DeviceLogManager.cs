/*
 * Writes the graphics card, shader, texture, processor and memory figures to the Unity log when
 * the singleton initializes, and then the device model, name and type.
 */
using System;
using UnityEngine;
using LanleTix;

public class DeviceLogManager : Singleton<DeviceLogManager>
{
    protected override void Init()
    {
        // Each group is wrapped separately, so a failure while reading one group of SystemInfo
        // values still lets the other group be logged. The caught exception itself is not written
        // out.
        try
        {
            ShowComponentLog();
        }
        catch (Exception e)
        {
            Debug.LogError("Getting system info failed");
        }
        try
        {
            ShowDeviceLog();
        }
        catch (Exception e)
        {

            Debug.LogError("Probably PC or MAC with Windows");
        }

    }

    private void ShowComponentLog()
    {
        // Unity reports graphicsMemorySize and systemMemorySize in megabytes.
        Debug.Log("Current graphic card:" + SystemInfo.graphicsDeviceVendor + " " + SystemInfo.graphicsDeviceName + " VRAM: " + SystemInfo.graphicsMemorySize + "\n"
            + "Graphic card API: " + SystemInfo.graphicsDeviceType + "\n" +
            "DirectX: " + SystemInfo.graphicsDeviceVersion + "\n" +
            "Max supported shader version: " + SystemInfo.graphicsShaderLevel + "\n" +
            "Max allowed texture size: " + SystemInfo.maxTextureSize + "\n" +
            "Processor: " + SystemInfo.processorType + "\n" +
            "RAM: " + SystemInfo.systemMemorySize);
    }
    private void ShowDeviceLog()
    {
        Debug.Log("PC System Name: " + SystemInfo.deviceModel + "\n" +
            "PC Name: " + SystemInfo.deviceName + "\n" +
            "PC Main Type: " + SystemInfo.deviceType);
    }
}
