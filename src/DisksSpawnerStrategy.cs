/*
 * Spawns a dummy movable from the destination's CustomSpawner and flies it in an arc to the insert
 * spawn point of the first ObjectsLauncherController. Past the halfway point it is inserted into
 * the launcher, and at the end it is registered with the spawn point. Without a source or a
 * spawner, it only initializes.
 */
using UnityEngine;
using LanleTix;
using System;
using System.Collections;
using System.Linq;

public class DisksSpawnerStrategy : BaseContextStrategy
{
    public float Context_yOffset { get; set; }
    public float Context_moveDuration { get; set; }

    private Vector3 destPosition;
    private Transform targetTransform;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        if (SrcData == null)
        {
            Initialize();

            return this;
        }

        var customSpawner = destData.GetComponent<CustomSpawner>();
        if (customSpawner == null)
        {
            Debug.LogError("Destination does not have CustomSpawner script attached, early return");
            
            Initialize();

            return this;
        }

        var dummyMovable = customSpawner.SpawnDummy();
        var objectLauncher = Game.KitchenServices.ObjectContainer.GetObjects<ObjectsLauncherController>().FirstOrDefault();

        SetReferences(dummyMovable.transform, objectLauncher.InsertObjectSpawnPoint.transform.position, strategy);
        Initialize();

        Game.Coroutines.StartCoroutine(MoveTarget(dummyMovable, objectLauncher,callback));
        
        return this;
    }

    private void SetReferences(Transform targetTransform, Vector3 destPos, ContextStrategies strategy)
    {
        Context_yOffset = GetFloatPropertyValue(strategy, "Context_yOffset");
        Context_moveDuration = GetFloatPropertyValue(strategy, "Context_moveDuration");
        this.targetTransform = targetTransform;
        this.destPosition = destPos;
    }

    /// <summary>
    /// x and z move linearly toward the target while y rises by yOffset×sin(π·t/duration), peaking
    /// at the halfway point. For example, with a duration of 1 and an offset of 0.3, the object is
    /// 0.3 up at t = 0.5. The target's y is not used.
    /// </summary>
    IEnumerator MoveTarget(IMovable movable, ObjectsLauncherController objectsLauncher, Action callback = null)
    {
        // The movable stays on the "InMove" layer during the flight until it is inserted.
        MovableBackup.SetLayer(movable, LayerMask.NameToLayer("InMove"));

        float timer = 0;
        Vector3 basePos = targetTransform.position;
        float xDiff = destPosition.x - basePos.x;
        float zDiff = destPosition.z - basePos.z;
        bool isInserted = false;

        while (Context_moveDuration > timer)
        {
            float yChange = Mathf.Sin(Mathf.PI * timer / Context_moveDuration);
            targetTransform.position = basePos + new Vector3(timer / Context_moveDuration * xDiff, Context_yOffset * yChange, timer / Context_moveDuration * zDiff);

            // Moves one step per frame; the timer advances after the yield using scaled deltaTime.
            yield return null;

            timer += Time.deltaTime;

            // The flag makes the insertion happen once, on the first frame past half the duration.
            if ((timer / Context_moveDuration > 0.5f) && !isInserted)
            {
                MovableBackup.RevertLayer(movable);
                objectsLauncher.InsertMovable(movable);
                isInserted = true;
            }
        }

        objectsLauncher.InsertObjectSpawnPoint.RegisterMovable(movable);
    }
}
