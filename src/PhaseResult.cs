/*
 * Holds the FPS, CPU-usage and RAM figures of one measured phase. It writes them as a delimited
 * row whose column order matches the header returned by GetInformationOrderList.
 */
using System;

/// <summary>
/// A structure to store measurement results
/// </summary>
struct PhaseResult
{
    public float FpsAvg, FpsMin, FpsMax, CpuUsageAvg, CpuUsageMin, CpuUsageMax, RamUsageAvg;

    /// <summary>
    /// Parameters come in avg, max, min order, while the fields are declared avg, min, max. Callers
    /// must follow the parameter order.
    /// </summary>
    public PhaseResult(float fps, float fpsmax, float fpsmin, float cpu, float cpumax, float cpumin, float ram)
    {
        FpsAvg = fps;
        FpsMin = fpsmin;
        FpsMax = fpsmax;
        CpuUsageAvg = cpu;
        CpuUsageMax = cpumax;
        CpuUsageMin = cpumin;
        RamUsageAvg = ram;
    }

    public override string ToString()
    {
        return ToString(',');
    }
    private string ToString(char divider)
    {
        // The row starts with a space and ends with Environment.NewLine. For example, FPS 60/72/45
        // gives " 60,72,45,".
        return " " + FpsAvg + divider + FpsMax + divider + FpsMin + divider + CpuUsageAvg + divider + CpuUsageMax + divider + CpuUsageMin + divider + RamUsageAvg + Environment.NewLine;
    }

    public static string GetInformationOrderList(char divider)
    {
        return "FPS avg" + divider + "FPS max" + divider + " FPS min" + divider + "CPU Usage avg" + divider + "CPU Usage max" + divider + "CPU Usage min" + divider + "RAM avg";
    }
}
