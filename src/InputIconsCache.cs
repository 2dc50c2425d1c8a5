/*
 * Caches Rewired action element maps by controller type and then by action name. Each key keeps
 * one reusable list that is overwritten on every store, and Clear empties the whole cache.
 */
using System;
using System.Collections.Generic;
using Rewired;

public class InputIconsCache {
  private Dictionary<ControllerType, Dictionary<string, List<ActionElementMap>>> cacheByType =
    new Dictionary<ControllerType, Dictionary<string, List<ActionElementMap>>>();

  public bool TryGetActionMaps(
    string actionName,
    ControllerType controllerType,
    out IReadOnlyList<ActionElementMap> maps
  ) {

    if (
      this.cacheByType.TryGetValue(controllerType, out var cacheByName)
      && cacheByName.TryGetValue(actionName, out var cachedMaps)
    ) {
      maps = cachedMaps;

      return true;
    }

    // A miss returns an empty array rather than null. A hit returns the stored list itself.
    maps = Array.Empty<ActionElementMap>();

    return false;
  }

  public void StoreActionMaps(
    string actionName,
    ControllerType controllerType,
    IReadOnlyList<ActionElementMap> maps,
    int startIndex,
    int count
  ) {

    if (!this.cacheByType.TryGetValue(controllerType, out var cacheByName)) {
      cacheByName =
        new Dictionary<string, List<ActionElementMap>>();
      cacheByType[controllerType] = cacheByName;
    }

    // A stored count of zero still creates an entry, so later lookups hit and return no maps.
    if (!cacheByName.TryGetValue(actionName, out var mapClone)) {
      mapClone = new List<ActionElementMap>();
      cacheByName[actionName] = mapClone;
    }

    mapClone.Clear();
    
    // Copies the slice from startIndex to startIndex + count - 1. For example, 5 maps with
    // startIndex 3 and count 2 copies indexes 3 and 4.
    for (int i = 0; i < count; i++) {
      mapClone.Add(maps[startIndex + i]);
    }
  }

  public void Clear() {
    this.cacheByType.Clear();
  }
}
