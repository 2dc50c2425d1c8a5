/*
 * A single scene component ticks ITicking objects on every frame with elapsed time. Thermal area
 * checkers are spread over several frames in slices sized by turns, while phys sound objects are
 * all ticked on each frame. The lists are public and this class never adds to them; Me points to
 * the instance whose Awake ran last.
 */
using System.Collections.Generic;
using System.Diagnostics;
using PhysSound;
using UnityEngine;
using UnityEngine.Serialization;

public class TickTock : MonoBehaviour
{
    private static TickTock me;
    [HideInInspector]
    public List<ThermalAreaChecker> thermalAreaCheckers = new List<ThermalAreaChecker>();
    [HideInInspector]
    public List<PhysSoundObject> physSounds = new List<PhysSoundObject>();

    public int turns = 3;
    private int lastThermal;
    private int lastHeatTrigger;
    private int lastPhysSound;

    public static TickTock Me
    {
        get
        {
            // Check if me is destroyed but not null
            if (me == null)
            {
                return null;
            }

            return me;
        }
        private set { me = value; }
    }

    private void Awake()
    {
        Me = this;
    }

    private void Start()
    {
        
    }

    /// <summary>
    /// Example: last 0, count 10 and turns 3 give 0 + ceil(3.33) = 4, so items 0 to 4 run. The next
    /// frame starts at 5, is capped at 9, and then wraps to 0. An empty list returns -1, so no item
    /// runs.
    /// </summary>
    private int GetMaxIndex(int last, int count, int turns)
    {
        if (count == 0)
        {
            return -1;
        }
        int maxIndex = last + Mathf.CeilToInt(count / (float)turns);
        if (maxIndex >= count)
        {
            maxIndex = count - 1;
        }

        return maxIndex;
    }

    protected void TickLoop<T>(List<T> list, ref int lastIndex) where T : ITicking
    {
        int maxIndex = 0;

        maxIndex = GetMaxIndex(lastIndex, list.Count, turns);
        
        int i = 0;
        try
        {
            for(i = lastIndex; i <= maxIndex; i++)
            {
                list[i].Tick();
            }
        }
        catch (System.Exception e)
        {
            // An exception stops the slice, and the next frame resumes after the failing item, so a
            // failing item is retried on the next pass over the list.
            UnityEngine.Debug.LogError("Exception caught in TickTock loop: " + e.Message);
            i++;
        }

        lastIndex = i;
        
        if (lastIndex >= list.Count)
        {
            lastIndex = 0;
        }
    }
    
    /// <summary>
    /// An exception ends the pass for the rest of the list on that frame. No position is saved, so
    /// the next frame starts again from the first item.
    /// </summary>
    protected void TickAll<T>(List<T> list) where T : ITicking
    {
        try
        {
            foreach (var item in list)
            {
                item.Tick();
            }
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.LogError("Exception caught in TickTock all loop: " + e.Message);
        }
    }

    void Update()
    {
        // No ticking happens while Time.deltaTime is 0, such as when the time scale is 0.
        if (0 < Time.deltaTime)
        {
            TickLoop(thermalAreaCheckers, ref lastThermal);
            TickAll(physSounds);
        }
    }
}
