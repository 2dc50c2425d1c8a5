/*
 * Asset listing registered PaintData ids with their hierarchy path and scene; it is loaded once
 * from Resources and shared through Instance. GenerateId draws fresh ids that are not yet listed.
 * The context-menu actions rebuild or prune the active scene's entries from the PaintData objects
 * found there.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

[CreateAssetMenu(fileName = "PaintingSystemDataCollection", menuName = "Painting System Data Collection")]
public class PaintingSystemData : ScriptableObject
{
    private static PaintingSystemData instance;

    [SerializeField]
    private List<PaintingData> paintingDataCollection;

    public static PaintingSystemData Instance
    {
        get
        {
            if (instance == null)
            {
                // Stays null if no asset exists at this Resources path, and the load is tried
                // again on the next access.
                instance = Resources.Load<PaintingSystemData>("PaintingSystemData/PaintingSystemDataCollection");
            }
            return instance;
        }
    }

    public List<PaintingData> PaintingDataCollection
    {
        get
        {
            // Created on first access, so callers never get a null list.
            if(paintingDataCollection == null)
            {
                paintingDataCollection = new List<PaintingData>();
            }
            return paintingDataCollection;
        }
        private set
        {
            paintingDataCollection = value;
        }
    }

    public void RegisterPaintData(PaintData paintData)
    {
        var path = GUIExtensions.GetGameObjectPath(paintData.gameObject);
        var activeScene = SceneManager.GetActiveScene();
        var singlePaintingData = new PaintingData(paintData.Id, path, activeScene.name);
        if (!PaintingDataCollection.Contains(singlePaintingData))
        {
            PaintingDataCollection.Add(singlePaintingData);
        }
    }

    public bool IsAlreadyRegistered(int id)
    {
        // Linear scan over every stored entry.
        return PaintingDataCollection.Where(value => value.Id == id).Any();
    }

    public int GenerateId()
    {
        int id;
        do
        {
            // GUID hash codes can be any int, including negative values and zero; the loop redraws
            // until the value is not already listed.
            id = System.Guid.NewGuid().GetHashCode();
        }
        while (IsAlreadyRegistered(id));

        return id;
    }

    [ContextMenu("Setup painting data collection")]
    public void SetupPaintingDataCollection()
    {
        var paintDataObjects = FindObjectsOfType<PaintData>();
        var currentActiveScene = SceneManager.GetActiveScene();

        // The active scene's entries are dropped before every PaintData found gets a new id, so
        // all of that scene's ids are reassigned. FindObjectsOfType returns only active objects.
        PaintingDataCollection.RemoveAll(value => value.Scene == currentActiveScene.name);

        foreach (var paintData in paintDataObjects)
        {
            paintData.SetupInitialData();
        }

        Debug.Log($"Current registered ids: {PaintingDataCollection.Count}\n" +
            $"Redistributed ids in current scene: {paintDataObjects.Length}");
    }

    [ContextMenu("Clear painting data collection")]
    public void ClearPaintingDataCollection()
    {
        var currentActiveScene = SceneManager.GetActiveScene();
        var paintDataObjects = FindObjectsOfType<PaintData>();

        if (!paintDataObjects.Any()) return;

        // Only the Id of each built record is compared below.
        var allPaintingData = paintDataObjects
            .Select(paintData => new PaintingData(paintData.Id, GUIExtensions.GetGameObjectPath(paintData.gameObject), currentActiveScene.name))
            .ToList();

        // With stored ids 1 and 2 in the active scene and 3 in another scene, and only id 1
        // present in the scene, 2 is removed while 1 and 3 are kept.
        var doesntMatchingElementsCollection = PaintingDataCollection
            .Where(storedData => !allPaintingData.Any(newData => newData.Id == storedData.Id) && currentActiveScene.name == storedData.Scene)
            .Select(data => data)
            .ToList();

        PaintingDataCollection.RemoveAll(storedData => doesntMatchingElementsCollection.Any(data => data.Id == storedData.Id));
    }

    [ContextMenu("Clear")]
    private void Clear()
    {
        // Empties the entries for every scene, not only the active one.
        PaintingDataCollection.Clear();
    }
}
