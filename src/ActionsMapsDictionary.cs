/*
 * Stores a map from action name to category name as a Unity asset, filling the dictionary from its
 * serialized list of entries whenever Unity loads it.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ActionsMapsDictionary", menuName = "CS/AMD", order = 97)]
public class ActionsMapsDictionary : ScriptableObject
{
    [SerializeField] private ActionMapDictionary actionMapsDictionary;

    public ActionMapDictionary ActionMaps => actionMapsDictionary;
}

[System.Serializable]
public class ActionMapDictionary : Dictionary<string, string>, ISerializationCallbackReceiver
{
    [SerializeField] private List<ActionMapCategory> list;

    public void OnAfterDeserialize()
    {
        // The dictionary is refilled only when its count differs from the list's, which covers a
        // freshly loaded, empty dictionary.
        if (this.list == null || this.list.Count != base.Count)
        {
            this.OnBeforeSerialize();
        }
    }

    public void OnBeforeSerialize()
    {
        if (this.list == null)
        {
            this.list = new List<ActionMapCategory>();
        }

        for (int i = 0; i < this.list.Count; i++)
        {
            // Keys already present are skipped, so for a repeated action name the first list entry
            // wins.
            if (!base.ContainsKey(this.list[i].ActionName))
            {
                base.Add(this.list[i].ActionName, this.list[i].CategoryName);
            }
        }
    }
}
