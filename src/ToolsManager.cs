/*
 * Keeps a registry of Tool instances with a non-zero id and answers lookups by id, by concrete
 * type or by GlobalId, each in registration order. It also builds tools and other movables from
 * asset-bundle prefabs named by their numeric id. CreateTool can place the instance, charge the
 * player's cash, and hand movable results to a spawn point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;
using Object = UnityEngine.Object;
using WI;

public class ToolsManager : TemporalSingleton<ToolsManager>
{
    private List<Tool> nonZeroSpawnPoints = new List<Tool>();

    public void RegisterNonZeroTool(Tool t)
    {
        // Duplicates are not checked, so registering the same tool twice lists it twice.
        if (t.id != 0)
        {
            nonZeroSpawnPoints.Add(t);
        }
    }

    public void UnRegisterNonZeroTool(Tool t)
    {
        // The Any test is by id but Remove is by reference, so a different tool with the same id
        // leaves the list unchanged. Only the first occurrence of a tool registered twice is
        // removed.
        if (t.id != 0 && nonZeroSpawnPoints.Any(data => data.id == t.id))
        {
            nonZeroSpawnPoints.Remove(t);
        }
    }

    public Tool GetNonZeroTool(int id, bool useFind = false)
    {
        // Busy tools are skipped: with two tools of id 5 where the first is busy, the second is
        // returned. If none is free, the result is null.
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
            // Matches GlobalId, not id.
            if (nonZeroSpawnPoints[i] is MovableTool && (nonZeroSpawnPoints[i] as MovableTool).GlobalId == globalID)
            {
                return nonZeroSpawnPoints[i] as MovableTool;
            }
        }
        return null;
    }

    public Tool CreateTool(int id, SpawnPoint spawnPoint, bool copy, bool pay)
    {
        // Uses the spawn point's position and local scale but the local player's LookRotation, so
        // Player.Me must exist.
        var t = CreateTool(id, spawnPoint.transform.position, Player.Me.LookRotation, spawnPoint.transform.localScale, pay);
        if (t != null)
        {
            if (t is IMovable)
            {
                spawnPoint.RegisterMovable(t as IMovable, copy);
            }
            return t;
        }

        return null;
    }
    
    public Tool CreateTool(int id, Vector3 position, Quaternion rotation, Vector3 scale, bool pay = false)
    {
        // The null-conditional chain gives null when the prefab or its Tool component is missing,
        // and if (t) relies on Unity's object truth test.
        var t = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.TOOLS, id.ToString())?.GetComponent<Tool>()?.GetInstance();

        if (t)
        {
            // A paid tool is only returned when cash covers its cost; otherwise null, and the
            // instance already made by GetInstance is destroyed.
            if (!pay || (pay && PlayerStats.Me.Cash >= t.Cost))
            {
                t.transform.position = position;
                t.transform.rotation = rotation;
                t.transform.localScale = scale;
                
                if (pay)
                {
                    // Example: cash 50 and cost 30 keeps the tool and leaves 20; a cost of 60
                    // destroys it and returns null.
                    PlayerStats.Me.ChangeCash(-t.Cost, PlayerStats.CashType.TOOLS);
                }
                return t;
            }
            Object.Destroy(t.gameObject);
        }

        return null;
    }
    
    public IMovable CreateAsset(int id, Vector3 position, Quaternion rotation, Vector3 scale, AssetBundleType bundleType)
    {
        var prefab = Game.AssetBundles.LoadAsset<GameObject>(bundleType, id.ToString());

        if (prefab != null)
        {
            var instance = GameObject.Instantiate(prefab);
            instance.transform.position = position;
            instance.transform.rotation = rotation;
            instance.transform.localScale = scale;

            return instance.GetComponent<IMovable>();
        }

        return null;
    }
}
