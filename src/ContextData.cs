using System;

using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using LanleTix;



#region CameraData

/// <summary>
/// Base data class for camera context between types and groups.
/// </summary>
public class BaseContextCameraData
{
    public bool IsFlexible;
    public Transform CameraPosition;
    public float Height;
    public float Width;
    public float Distance;
    public float SliderValue;
}


/// <summary>
/// Holds the source, destination and time of a context.
/// </summary>
public class ContextAnalyticsData
{
    public ContextObjectData SrcData { get; private set; }
    public ContextObjectData DestData { get; private set; }
    public float Time { get; private set; }

    /// <summary>
    /// Sets the source, destination and time of the context.
    /// </summary>
    public ContextAnalyticsData(ContextObjectData scrData, ContextObjectData destData, float time)
    {
        SrcData = scrData;
        DestData = destData;
        Time = time;
    }
}


/// <summary>
/// Contains data for the camera context, camera data applied to objects with ContextObjectsTypes tags.
/// </summary>
[Serializable]
public class ContextTypeCameraData : BaseContextCameraData
{
    [EnumSubmenuDrawerProperty] public ContextObjectsTypes Type;
    public Transform CameraPoint;
}


/// <summary>
/// Contains data for the camera context, camera data applied to objects with ContextObjectsGroups tags.
/// </summary>
[Serializable]
public class ContextGroupCameraData : BaseContextCameraData
{
    public ContextObjectsGroups Group;
    public Transform CameraPoint;
}


/// <summary>
/// Contains data of camera context data for specified contextObjectType
/// </summary>
[Serializable]
public class ContextTypeStartPositionData
{
    public ContextObjectsTypes Type;
    public Transform StartPosition;
}


#endregion


#region ContextObject

/// <summary>
/// Class containing additional logic for ContextObjectData. The class takes information about the context object from the gameobject.
/// Initializes on Start()
/// </summary>
public class ContextObjectData : MonoBehaviour
{
    public ContextObjectsTypes Type;
    public ContextObjectsGroups Groups;

    public Transform StartObjectPosition;
    public Transform DefaultCameraSettings;

    public List<Collider> ClickableCollider = new List<Collider>();
    public List<Collider> InvertedClickableCollider = new List<Collider>();

    public List<ContextTypeCameraData> CameraTypeSettings = new List<ContextTypeCameraData>();
    public List<ContextGroupCameraData> CameraGroupsSettings = new List<ContextGroupCameraData>();

    public List<ContextTypeStartPositionData> StartPositionTypeSettings = new List<ContextTypeStartPositionData>();

    /// <summary>
    /// Executes when object is initialized
    /// </summary>
    public Action OnStrategyExecute;

    private void Start()
    {
        RegisterContextObject();
    }

    private void RegisterContextObject()
    {
        // Registration happens in Start, so the controller must already exist before any context
        // object starts.
        ContextStrategyController.Me.AddContextObjects(this);
    }

    public Transform GetStartPosition(ContextObjectsTypes type)
    {
        ContextTypeStartPositionData ctsp = 
            StartPositionTypeSettings.Find((ContextTypeStartPositionData element) => element.Type == type);
        // Lookup order: a start position matching the type, then StartObjectPosition, then this
        // object's own transform, so the result is never null unless the matched entry's
        // StartPosition is.
        return ctsp == null ? (StartObjectPosition != null ? StartObjectPosition : transform) : ctsp.StartPosition;
    }

    public void AddNewCameraTypeSettings()
    {
        // Guards against the list being null after deserialization before an item is added.
        if (CameraTypeSettings == null)
        {
            CameraTypeSettings = new List<ContextTypeCameraData>();
        }

        CameraTypeSettings.Add(new ContextTypeCameraData());
    }

    public void AddNewCameraGroupsSettings()
    {
        if (CameraGroupsSettings == null)
        {
            CameraGroupsSettings = new List<ContextGroupCameraData>();
        }

        CameraGroupsSettings.Add(new ContextGroupCameraData());
    }

    public void AddNewStartPositionTypeSettings()
    {
        if (StartPositionTypeSettings == null)
        {
            StartPositionTypeSettings = new List<ContextTypeStartPositionData>();
        }

        StartPositionTypeSettings.Add(new ContextTypeStartPositionData());
    }


    /// <summary>
    /// Throws for an index outside the list; the caller must pass a valid index.
    /// </summary>
    public void RemoveTypeSettings(int index)
    {
        CameraTypeSettings.RemoveAt(index);
    }

    public void RemoveGroupSettings(int index)
    {
        CameraGroupsSettings.RemoveAt(index);
    }

    public void RemoveStartPositionTypeSettings(int index)
    {
        StartPositionTypeSettings.RemoveAt(index);
    }

    // Controller for correct data (clear double data)
    public void CheckCorrectness()
    {
        // Keeps the first entry for each type or group and drops later duplicates. Start position
        // settings are not deduplicated.
        CameraTypeSettings = CameraTypeSettings.GroupBy(value => value.Type)
            .Select(value => value.First()).ToList();
        CameraGroupsSettings = CameraGroupsSettings.GroupBy(value => value.Group)
            .Select(value => value.First()).ToList();
    }

    public override string ToString()
    {
        return $"[{gameObject.name} - {Type} - {Groups}]";
    }
}
#endregion
