using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One serializable pair of input library and text, used to store dictionary entries in Unity.
/// </summary>
[Serializable]
public struct InputLibraryStringStruct
{
    public InputLibrary Type;
    public string       Text;

    public InputLibraryStringStruct( InputLibrary type, string text )
    {
        Type = type;
        Text = text;
    }
}

/// <summary>
/// Dictionary that holds string values on enum definition
/// </summary>
[Serializable]
public class InputLibraryStringDictionary : Dictionary<InputLibrary, string>, ISerializationCallbackReceiver
{
    public List<InputLibraryStringStruct> icons;

    /// <summary>
    /// Unity cannot serialize a Dictionary, so its contents live in the icons list. The dictionary
    /// is rebuilt from the list after deserialization and before serialization.
    /// </summary>
    public void OnAfterDeserialize()
    {
        // a null field means this struct was just created; OnBeforeSerialize then creates an empty list
        OnBeforeSerialize();
    }

    public void OnBeforeSerialize()
    {
        Clear();
        if (icons == null)
        {
            icons = new List<InputLibraryStringStruct>();
        }
        for ( var i = 0; i < icons.Count; i++ )
        {
            // For duplicate Types the first entry wins and later ones are ignored.
            if (!ContainsKey(icons[i].Type))
            {
                Add(icons[i].Type, icons[i].Text);
            }
        }
    }
}

[Serializable]
public struct InputIconCollection
{
    public string                     ID;
    public InputLibraryStringDictionary Dictionary;

    public InputIconCollection( string id, InputLibraryStringDictionary dictionary )
    {
        ID   = id;
        Dictionary = dictionary;
    }
}

/// <summary>
/// Maps an icon ID to its per-device sprite names, serialized through iconsCollection in the same
/// way.
/// </summary>
[Serializable]
public class InputIconCollectionDictionary : Dictionary<string, InputLibraryStringDictionary>, ISerializationCallbackReceiver
{
    [SerializeField] private List<InputIconCollection> iconsCollection;
    
    public void OnAfterDeserialize()
    {
        // a null field means this struct was just created; OnBeforeSerialize then creates an empty list
        OnBeforeSerialize();
    }

    public void OnBeforeSerialize()
    {
        Clear();
        if (iconsCollection == null)
        {
            iconsCollection = new List<InputIconCollection>();
        }
        for ( var i = 0; i < iconsCollection.Count; i++ )
        {
            // For duplicate IDs the first entry wins.
            if (!ContainsKey(iconsCollection[i].ID))
            {
                Add(iconsCollection[i].ID, iconsCollection[i].Dictionary);
            }
        }
    }
}
