/*
 * Keeps a BoxOfStuff in the kitchen by tracking the boxes present and the spots where boxes have
 * stood. When the tracked list runs empty, it spawns a replacement from a random prefab.
 * Rebuilding the list from the kitchen object container also destroys every box that has no burn
 * part.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LanleTix;

public class BoxOfStuffSpawner : LanleTix.TemporalSingleton<BoxOfStuffSpawner>
{
    public List<GameObject> boxesPrefabs = new List<GameObject>();

    List<BoxOfStuff> boxesInScence = new List<BoxOfStuff>();
    List<Vector3> boxesStartPosition = new List<Vector3>();
    private void Start()
    {
        FillBoxesInScene();
    }
    public void EnsureBoxIsInScene()
    {
        FillBoxesInScene();
        if (boxesInScence.Count == 0)
        {
            SpawnBox();
        }
    }
    public void RegisterBox(BoxOfStuff box)
    {
        // Duplicates are ignored, and a start position is stored only if no stored one lies within
        // 0.1 units, so one spot is not recorded twice.
        if (boxesInScence.Contains(box))
            return;
        boxesInScence.Add(box);
        //add box position to last positions
        if (!boxesStartPosition.Any(a => Vector3.Distance(a, box.transform.position) <= 0.1f))
            boxesStartPosition.Add(box.transform.position);
    }
    void FillBoxesInScene()
    {
        // Falls back to an empty list if any service along the chain is null.
        boxesInScence = Game.KitchenServices?.ObjectContainer?.GetObjects<BoxOfStuff>()?? new List<BoxOfStuff>();
        // Boxes are gathered first and removed afterwards, because removing from boxesInScence
        // while iterating it would throw.
        var boxesToDetroy = new List<BoxOfStuff>();
        foreach (var i in boxesInScence)
            if (!i.HasBurnPart)
                boxesToDetroy.Add(i);

        boxesToDetroy.ForEach(x => 
        {
            boxesInScence.Remove(x);
            Destroy(x.gameObject);
        });
    }

    public void BoxDestroyed(BoxOfStuff box)
    {
        // An empty list is refreshed from the container first, so untracked boxes still count
        // before a spawn is decided.
        if (boxesInScence.Count == 0)
            FillBoxesInScene();
        if (boxesInScence.Contains(box))
            boxesInScence.Remove(box);
        if (boxesInScence.Count == 0)
        {
            SpawnBox();
        }
    }

    private void SpawnBox()
    {
        if (boxesPrefabs.Count > 0)
        {
            var boxOfStuff = boxesPrefabs.RandomElement().GetComponent<BoxOfStuff>();
            if (boxOfStuff != null)
            {
                // The prefab only supplies the id. The instantiated object is loaded from the
                // DUMMY asset bundle under that id, at a random recorded start position, or at the
                // spawner's own position when none is recorded.
                var gO = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.DUMMY, boxOfStuff.id.ToString());
                if (gO != null)
                {
                    var spawnedGO = Instantiate(gO, boxesStartPosition.Count == 0 ? transform.position : boxesStartPosition.RandomElement(), Quaternion.identity);
                    var box = spawnedGO.GetComponent<BoxOfStuff>();

                    if (box != null)
                    {
                        boxesInScence.Add(box);
                    }
                }
            }

        }
    }

   
}
