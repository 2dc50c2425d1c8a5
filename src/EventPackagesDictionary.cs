/*
 * Maps each recipe package to a sprite through a configuration asset. The asset is loaded once
 * from Resources and kept in a static field, and the indexer searches its serialized pairs in
 * order.
 */
using Recipes;
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class EventPackagesCollectionData 
{
    [SerializeField]
    private RecipePackage recipePackage; 

    [SerializeField]
    private Sprite sprite;

    public RecipePackage RecipePackage => recipePackage;
    public Sprite Sprite => sprite;
}

[Serializable]
[CreateAssetMenu(fileName = "EventPackagesConfigurationData", menuName = "Event Packagaes Configuraion")]
public class EventPackagesDictionary : ScriptableObject
{
    /// <summary>
    /// Returns null when no entry matches. SingleOrDefault throws if two entries share the same
    /// package.
    /// </summary>
    public Sprite this[RecipePackage i] => collection
        .SingleOrDefault(value => value.RecipePackage == i)?.Sprite;

    private static EventPackagesDictionary instance = null;

    public static EventPackagesDictionary Instance
    {
        get
        {
            // The asset is loaded on first access. If Resources.Load finds nothing it returns
            // null, and the load is tried again on the next access.
            if (instance == null)
            {
                instance = Resources.Load<EventPackagesDictionary>("Game Modes/EventPackagesConfigurationData");
            }

            return instance;
        }
    }

    [SerializeField]
    private EventPackagesCollectionData[] collection;
}
