/*
 * Works out which input names and sprites to show for an action. A custom icon name from
 * configuration is tried first. Otherwise the player's element maps for the current controller
 * family are gathered through a per-type cache, filtered by axis pole when one is given, and
 * turned into names that are looked up in every icon set in Game.Input.TargetIcons. Results go
 * into reusable lists that each call overwrites.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using Rewired;
using UnityEngine;
using static Configuration.InputManagerConfigurationNode;

public class InputIconsManager {
  private readonly Dictionary<string, string> customIconsDictionary;

  private GUITutorial guiTutorial;

  /// <summary>
  /// Read from GUIKitchen.Me on first use, and again on each access while it is still null.
  /// </summary>
  private GUITutorial GUITutorial {
    get {
      if (this.guiTutorial == null) {
        guiTutorial = GUIKitchen.Me.tutorial;
      }

      return this.guiTutorial;
    }
  }

  private readonly List<Sprite> spritesCache = new List<Sprite>();
  private readonly List<string> namesCache = new List<string>();
  private readonly List<ActionElementMap> actionMapsCache =
    new List<ActionElementMap>();

  private readonly InputIconsCache iconsCache =
    new InputIconsCache();

  private readonly ControllerType[] mouseKeyboardControllers = new[]{
    ControllerType.Mouse,
    ControllerType.Keyboard,
  };

  private readonly ControllerType[] customAndJoystickControllers = new[]{
    ControllerType.Joystick,
    ControllerType.Custom,
  };
  
  public InputIconsManager(
    List<CustomIconAction> inputManagerCustomIconActions
  ) {
    // ToDictionary throws if two custom entries share the same Action.
    customIconsDictionary = inputManagerCustomIconActions.ToDictionary(
      x => x.Action,
      x => x.Icon
    );
  }

  /// <summary>
  /// Cached maps are kept until this runs, so later changes to the player's maps are not seen
  /// before then.
  /// </summary>
  public void ClearCache() {
    this.iconsCache.Clear();
  }

  public void ShowUIForAction(
    string actionName,
    string labelLocID,
    bool pressed,
    AxisRange targetRange = AxisRange.Full,
    GUIInputTutorial customPrefab = null,
    GameObject customParent = null,
    bool spawnAsLast = false
  ) {
    var axisContribution = this.AxisRangeToPole(targetRange);

    this.FillNamesAndIcons(
      actionName,
      axisContribution,
      pressed,
      this.GetCurrentControllerTypes()
    );

    // namesCache and spritesCache are passed as they are, and the next fill clears them.
    this.GUITutorial.ShowActionTutorial(
      this.namesCache,
      labelLocID,
      this.spritesCache,
      pressed,
      targetRange,
      customPrefab,
      customParent,
      spawnAsLast
    );
  }

  public (Sprite sprite, string name) GetIconForAction(
    string actionName,
    Pole axisContribution,
    bool pressed
  ) {
    this.FillNamesAndIcons(
      actionName,
      axisContribution,
      pressed,
      this.GetCurrentControllerTypes()
    );

    // Returns (null, null) when no sprite or no name was found.
    if (spritesCache.Count > 0 && namesCache.Count > 0) {
      return (spritesCache[0], namesCache[0]);
    }
    else {
      return (null, null);
    }
  }

  private void FillNamesAndIcons(
    string actionName,
    Pole? axisContribution,
    bool pressed,
    ControllerType[] types
  ) {
    this.namesCache.Clear();
    this.spritesCache.Clear();

    // The custom name is used only if some icon set has a sprite for it. Otherwise the name stays
    // in namesCache, and the element-map names are appended after it.
    if (customIconsDictionary.TryGetValue(actionName, out var customIconName)) {
      this.namesCache.Add(customIconName);
      this.GetIconsForActions(namesCache, spritesCache, pressed);
      if (this.spritesCache.Count > 0) {
        return;
      }
    }

    this.GetActionMapsForControllerTypes(
      actionName,
      types,
      this.actionMapsCache
    );

    if (axisContribution != null) {
      this.FilterMapsByAxisContribution(
        this.actionMapsCache,
        axisContribution.Value
      );
    }

    this.ActionMapsToNames(this.actionMapsCache, this.namesCache);
    this.GetIconsForActions(this.namesCache, this.spritesCache, pressed);
  }

  private void GetActionMapsForControllerTypes(
    string actionName,
    ControllerType[] types,
    List<ActionElementMap> targetList
  ) {
    targetList.Clear();

    var input = Game.Input.PlayerInput.controllers;

    foreach (var type in types) {
      if (this.iconsCache.TryGetActionMaps(
        actionName,
        type,
        out var maps
      )) {
        targetList.AddRange(maps);
        continue;
      }

      // The new maps are taken to be the last addedMapsCount entries. For example, if Mouse added
      // 2 and the Keyboard query leaves 5 entries and returns 3, indexes 2 to 4 are stored.
      int addedMapsCount = input.maps.GetElementMapsWithAction(
        type,
        actionName,
        true,
        targetList
      );
      this.iconsCache.StoreActionMaps(
        actionName,
        type,
        targetList,
        targetList.Count - addedMapsCount,
        addedMapsCount
      );
    }
  }

  private void FilterMapsByAxisContribution(
    List<ActionElementMap> targetList,
    Pole axisContribution
  ) {
    // Walks backwards so that RemoveAt does not shift entries that have not been checked yet.
    for (int i = targetList.Count - 1; i >= 0; i--) {
      if (targetList[i].axisContribution != axisContribution) {
        targetList.RemoveAt(i);
      }
    }
  }

  private void GetIconsForActions(
    List<string> allActions,
    List<Sprite> targetList,
    bool pressed
  ) {
    foreach (var inputIcon in Game.Input.TargetIcons) {
      InputIconsDictionary dictionary = inputIcon.inputIcons;
      
      foreach (var action in allActions) {
        if (
          dictionary.TryGetValue(action, out
            var icon)
        ) {
          // Every icon set is searched, so one name can add several sprites, ordered first by icon
          // set and then by name.
          targetList.Add(pressed ? icon.Pressed : icon.Normal);
        }
      } 
    }  
  }

  private Pole? AxisRangeToPole(AxisRange range) {
    switch (range) {
      case AxisRange.Negative: return Pole.Negative;
      case AxisRange.Positive: return Pole.Positive;
      // Full and any other range give null, which skips pole filtering.
      default: return null;
    }
  }

  private void ActionMapsToNames(
    List<ActionElementMap> actions,
    List<string> targetList
  ) {
    foreach (var map in actions) {
      // A full-range axis uses the action's descriptive name, and other elements use the element's
      // identifier name. These strings are the keys looked up in the icon dictionaries.
      if (map.elementType == ControllerElementType.Axis
        && map.axisRange == AxisRange.Full) {
        targetList.Add(map.actionDescriptiveName);
      }
      else {
        targetList.Add(map.elementIdentifierName);
      }
    }
  }

  /// <summary>
  /// Mouse and keyboard are gathered together. Any other current type, including unlisted ones,
  /// uses joystick and custom. The arrays returned are shared fields.
  /// </summary>
  private ControllerType[] GetCurrentControllerTypes() {
    switch (Game.Input.CurrentControllerType) {
      case ControllerType.Mouse:
      case ControllerType.Keyboard:
        return this.mouseKeyboardControllers;
      case ControllerType.Joystick:
      case ControllerType.Custom:
      default:
        return this.customAndJoystickControllers;
    }
  }
}
