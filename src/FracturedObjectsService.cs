/*
 * Breaks a fractured object into loose pieces and pushes them outward. It unparents every piece
 * that has a Rigidbody or Collider, nudges each Rigidbody piece away from the object's centre, and
 * applies an impulse one frame later. Pieces carrying FracturedDummyMovable are kept in
 * FracturedObjects until DestroyAllFracturedObject removes them. While an object is listed in
 * FracturingObjects, which lasts two seconds, a repeated fracture call for it is ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FracturedObjectsService : IFracturedObjectsService
{
    public bool Initialized { get; private set; }

    public int FracturedObjectsCount
    {
        get { return FracturedObjects.Count; }
    }

    /// <summary>
    /// Objects fractured within the last two seconds, filled and emptied by the FracturingObject
    /// coroutine.
    /// </summary>
    private List<GameObject> FracturingObjects { get; set; }
    private List<GameObject> FracturedObjects { get; set; }

    public FracturedObjectsService()
    {
        FracturingObjects = new List<GameObject>();
        FracturedObjects = new List<GameObject>();
    }

    public void Initialize(System.Action initialized)
    {
        Initialized = true;
        initialized?.Invoke();
    }

    public void Deinitialize()
    {
        Initialized = false;
    }
    
    public void HandleLeavingKitchenGame()
    {

    }

    public void HandleKitchenSceneLoaded()
    {

    }

    public void HandleKitchenSceneShown()
    {

    }
    
    /// <summary>
    /// strength defaults to 12 and scales the outward impulse; when parentObject has a Container,
    /// the S_FRACTURED stat goes up by one.
    /// </summary>
    public void SetFracturedObject(GameObject fracturedObject, GameObject parentObject, float strength = 12f)
    {
        if (fracturedObject != null && !FracturingObjects.Contains(fracturedObject))
        {
            fracturedObject.transform.SetParent(null);
            // The object is activated before its children are collected, because
            // GetComponentsInChildren<Transform>() without arguments skips inactive objects.
            fracturedObject.gameObject.SetActive(true);

            Transform[] childrenTransform = fracturedObject.GetComponentsInChildren<Transform>();

            foreach (var childTransform in childrenTransform)
            {
                var rb = childTransform.GetComponent<Rigidbody>();
                var col = childTransform.GetComponent<Collider>();

                if (rb != null || col != null)
                {
                    childTransform.SetParent(null);
                }

                if (rb != null)
                {
                    var difference = childTransform.transform.position - fracturedObject.transform.position;
                    // Downward offsets are clamped so pieces never fly down: an offset of (1, -2,
                    // 0.5) becomes (1, 0, 0.5), and the next line shifts the piece by (0.05, 0,
                    // 0.025).
                    difference = new Vector3(difference.x, difference.y >= 0 ? difference.y : 0, difference.z);

                    childTransform.transform.position += difference * 0.05f;               

                    // The push runs in a coroutine so it happens a frame after unparenting and
                    // repositioning.
                    Game.Coroutines.StartCoroutine(Force(rb, difference, strength));
                }

                var dummy = childTransform.GetComponent<FracturedDummyMovable>();
                if (dummy != null)
                {
                    FracturedObjects.Add(childTransform.gameObject);                    
                }
            }

            // Pieces unparented above are no longer children, so this delayed destroy of the root
            // leaves them in the scene.
            GameObject.Destroy(fracturedObject, 5f);

            Game.Coroutines.StartCoroutine(FracturingObject(fracturedObject));

            if (parentObject.GetComponent<Container>() != null)
            {
                BC.GamingPlatforms.GamingPlatformManager.StatsAchievements.IncrementStatForAchievements("S_FRACTURED", 1);
            }
        }
    }
    
    public void AddFracturedObject(GameObject fracturedObject)
    {
        FracturedObjects.Add(fracturedObject);
    }


    public void DestroyAllFracturedObject()
    {
        // Checked before the list is cleared: 100 or more tracked pieces unlock the achievement.
        if (FracturedObjects.Count >= 100)
        {
            BC.GamingPlatforms.GamingPlatformManager.StatsAchievements.UnlockAchievement("FAIRY_TOUCH_100_SHARDS");          
        }

        foreach (GameObject fractured in FracturedObjects)
        {
            // Entries whose objects were already destroyed elsewhere compare equal to null and are
            // skipped.
            if (fractured != null)
            {
                GameObject.Destroy(fractured);
            }
        }

        FracturedObjects.Clear();
    }
    
    /// <summary>
    /// Keeps the object in FracturingObjects for two seconds so SetFracturedObject ignores it
    /// during that window.
    /// </summary>
    private IEnumerator FracturingObject(GameObject fracturedObject)
    {
        FracturingObjects.Add(fracturedObject);
        yield return new WaitForSeconds(2f);
        FracturingObjects.Remove(fracturedObject);
    }
    
    private IEnumerator Force(Rigidbody rigidbody, Vector3 direction, float strength)
    {
        yield return null;
        // Multiplying by mass makes the velocity change independent of mass: direction (1, 0, 0.5)
        // with strength 12 gives a velocity change of (12, 0, 6).
        rigidbody.AddForce(direction * strength * rigidbody.mass, ForceMode.Impulse);
    }
}
