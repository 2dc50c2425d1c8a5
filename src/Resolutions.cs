using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen resolutions at least 1024 pixels wide, each with a "WxH" label.
/// </summary>
public class Resolutions
{
    private const int MinResolutionWidth = 1024;

    //Used by code to store actual resolutions in native type (Width, Height, RefreshRate) and display resolution (nicely formated)
    public Dictionary<Resolution, string> AvaiableResolutions { get; private set; }

    public Resolutions()
    {
        AvaiableResolutions = new Dictionary<Resolution, string>();
        Initialize();
    }

    private void Initialize()
    {
        // The same size can appear at several refresh rates; each is its own key with the same
        // label.
        foreach (Resolution resolution in Screen.resolutions)
        {
            if (resolution.width >= MinResolutionWidth)
            {
                AvaiableResolutions.Add(resolution, resolution.width + "x" + resolution.height);
            }
        }
    }

    //Used by UI to display all options that are avaiable
    //Distinct used here to display only single resolution Width x Height option (no duplicates)
    public List<string> GetAvaiableResolutions()
    {
        List<string> strRes = new List<string>();
        foreach (KeyValuePair<Resolution, string> res in AvaiableResolutions)
        {
            strRes.Add(res.Value);
        }

        // Distinct drops those repeats, so the list can be shorter than AvaiableResolutions; for
        // example, 1920x1080 at 60 and 144 Hz gives one entry.
        return strRes.Distinct().ToList();
    }
}
