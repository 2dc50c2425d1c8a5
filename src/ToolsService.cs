/*
 * Holds the same non-zero-id tool registry and lookups as ToolsManager, but as a plain service
 * object with an initialization lifecycle. Initialize only sets the flag and calls back
 * synchronously. Leaving the kitchen game empties the registry, so tools from one session are not
 * found in the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Initialization;

public class ToolsService : IToolsService
{
    public bool Initialized { get; private set; }

    private List<Tool> nonZeroSpawnPoints { get; set; }
    
    public ToolsService()
    {
        nonZeroSpawnPoints = new List<Tool>();
    }
    
    public void Initialize(Action initialized)
    {
        // The flag is set before the callback runs, so the callback already sees Initialized as
        // true.
        Initialized = true;

        initialized?.Invoke();
    }

    public void Deinitialize()
    {
        Initialized = false;
    }
	
    public void HandleLeavingKitchenGame()
    {
        // Initialized is left unchanged; only the registry is emptied.
        nonZeroSpawnPoints.Clear();
    }
	
    public void HandleKitchenSceneLoaded() { }

    public void HandleKitchenSceneShown() { }
    
    public void RegisterNonZeroTool(Tool t)
    {
        if (t.id != 0)
        {
            nonZeroSpawnPoints.Add(t);
        }
    }

    public void UnRegisterNonZeroTool(Tool t)
    {
        // As in ToolsManager, the id test and the removal by reference can disagree, which leaves
        // the list unchanged.
        if (t.id != 0 && nonZeroSpawnPoints.Any(data => data.id == t.id))
        {
            nonZeroSpawnPoints.Remove(t);
        }
    }

    public Tool GetNonZeroTool(int id, bool useFind = false)
    {
        return nonZeroSpawnPoints.FirstOrDefault(f => f.id == id && !f.IsBusy);
    }
    
    public T FindTool<T>(int id) where T : Tool 
    {
        for (var i = 0; i < nonZeroSpawnPoints.Count; i++) 
        {
            T found = nonZeroSpawnPoints[i] as T;
            if (found!= null && nonZeroSpawnPoints[i].id == id)
            {
                return found;
            }
        }
        return null;
    }
    
    public List<T> FindTools<T>() where T : Tool 
    {
        var tools = new List<T>();
        for (var i = 0; i < nonZeroSpawnPoints.Count; i++) 
        {
            T found = nonZeroSpawnPoints[i] as T;
            if (found!= null)
            {
                tools.Add(found);
            }
        }
        return tools;
    }
    
    public MovableTool GetMovableTool(int globalID) {
        for (int i = 0; i < nonZeroSpawnPoints.Count; i++)
        {
            if (nonZeroSpawnPoints[i] is MovableTool && (nonZeroSpawnPoints[i] as MovableTool).GlobalId == globalID)
            {
                return nonZeroSpawnPoints[i] as MovableTool;
            }
        }
        return null;
    }
}
