/*
 * Defines three ScriptableObject assets, each created from the Unity Create menu under "CS".
 * ContextObjects ties a type tag and a group tag to three lists of ContextStrategies, for enter,
 * update and exit. ContextRelations holds ContextObjects assets in an objects list and a groups
 * list next to a tool type. ContextRelationsData bundles lists of relations and custom context
 * objects. In the shown code the private lists change only through the Add methods and CopyFrom.
 */
using System.Collections.Generic;

using UnityEngine;

using LanleTix;


/// <summary>
/// ContextObjects is the scriptable object that contains data about context objects and their connection with others strategies.
/// </summary>
[CreateAssetMenu(fileName = "ContextObjects", menuName = "CS/ContextObjects", order = 99)]
public class ContextObjects : ScriptableObject
{
    /// <summary>
    /// Type tag and group tag of the context object that the strategy lists below belong to;
    /// CopyFrom overwrites both.
    /// </summary>
    [EnumSubmenuDrawerProperty, SerializeField] ContextObjectsTypes contextObject;
    [SerializeField] ContextObjectsGroups contextGroup;

    /// <summary>
    /// Private so that outside code reads these lists through the IReadOnlyList properties; the Add
    /// methods append to them in place.
    /// </summary>
    [SerializeField] List<ContextStrategies> enterStrategies = new List<ContextStrategies>();
    [SerializeField] List<ContextStrategies> updateStrategies = new List<ContextStrategies>();
    [SerializeField] List<ContextStrategies> exitStrategies = new List<ContextStrategies>();

    public ContextObjectsTypes ContextObject { get => contextObject; set => contextObject = value; }
    public ContextObjectsGroups ContextGroup { get => contextGroup; set => contextGroup = value; }
    public IReadOnlyList<ContextStrategies> EnterStrategies => enterStrategies;
    public IReadOnlyList<ContextStrategies> UpdateStrategies => updateStrategies;
    public IReadOnlyList<ContextStrategies> ExitStrategies => exitStrategies;


    public void AddNewEnterStrategy() => enterStrategies.Add(new ContextStrategies());
    public void AddNewUpdateStrategy() => updateStrategies.Add(new ContextStrategies());
    public void AddNewExitStrategy() => exitStrategies.Add(new ContextStrategies());

    /// <summary>
    /// Replaces every serialized field with the other asset's values. The lists are swapped for
    /// whatever CopyObject returns rather than merged, so anything added here earlier is dropped.
    /// </summary>
    public void CopyFrom(ContextObjects contextObjects)
    {
        contextObject = contextObjects.ContextObject;
        contextGroup = contextObjects.ContextGroup;
        enterStrategies = contextObjects.enterStrategies.CopyObject();
        updateStrategies = contextObjects.updateStrategies.CopyObject();
        exitStrategies = contextObjects.exitStrategies.CopyObject();
    }

    /// <summary>
    /// Appends to the update list, not the enter or exit list. AddRange adds the same
    /// ContextStrategies instances, so runtime fields such as IsComplete and OnComplete are shared
    /// with the caller's list; a null argument makes AddRange throw.
    /// </summary>
    public void AddStrategies(IReadOnlyList<ContextStrategies> strategies)
    {
        updateStrategies.AddRange(strategies);
    }

    public void AddEnterStrategy(IReadOnlyList<ContextStrategies> enterStrategies)
    {
        this.enterStrategies.AddRange(enterStrategies);
    }

    public void AddExitStrategies(IReadOnlyList<ContextStrategies> exitStrategies)
    {
        this.exitStrategies.AddRange(exitStrategies);
    }
}



/// <summary>
/// ContextRules is the scriptable object that contains data about context tools and their connection with objects/groups.
/// </summary>
[CreateAssetMenu(fileName = "ContextRelations", menuName = "CS/ContextRelations", order = 99)]
public class ContextRelations : ScriptableObject
{
    public ContextObjectsTypes Tool;
    [SerializeField] List<ContextObjects> objects = new List<ContextObjects>();
    [SerializeField] List<ContextObjects> groups = new List<ContextObjects>();

    public IReadOnlyList<ContextObjects> Objects => objects;
    public IReadOnlyList<ContextObjects> Groups => groups;
}


/// <summary>
/// Contains an updated information about context
/// </summary>
[CreateAssetMenu(fileName = "ContextRelationsData", menuName = "CS/ContextRelationsData", order = 99)]
public class ContextRelationsData : ScriptableObject
{
    public List<ContextRelations> ContextRulesNew;
    public List<ContextObjects> CustomContextObjects;
}
