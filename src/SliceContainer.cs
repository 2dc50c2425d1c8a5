/*
 * A two-sided cutting container. Each frame, Update compares the heights of the top and bottom
 * markers and enables only the upper side and its context data; that choice also selects the main
 * spawn point. Registering a knife moves the camera point to the matching view beside the spawn
 * point and starts slicing after a 0.7 s lock. Clicks go to the enabled context, and deactivation
 * hands the knife back to the player.
 */
using UnityEngine;
using LanleTix;
using System.Linq;

public class SliceContainer : Container
{
    [Header("SliceContainer")] 
    public Transform top, bottom;

    public Transform[] camPoints;

    public KnifeBetter activeTool;

    public ContextObjectData TopContext;
    public ContextObjectData  BottomContext;

    public override void Start()
    {
        base.Start();
        // Any fluid quantity change recomputes the fluid mass.
        OnFluidQuantityChange += CalculateFluidMass;
    }

    /// <summary>
    /// Slot 0 while the top side is active, slot 1 otherwise.
    /// </summary>
    public override SpawnPoint MainSpawnPoint { get { return spawnPoints[top.gameObject.activeSelf ? 0 : 1]; } }

    public override void RegisterTool(Tool tool)
    {
        base.RegisterTool(tool);
        if (tool is KnifeBetter)
        {
            // Camera views are indexed by the main spawn point's id, so camPoints must have an
            // entry for each side.
            CameraPoint.transform.position = camPoints[MainSpawnPoint.id].transform.position;
            CameraPoint.transform.rotation = camPoints[MainSpawnPoint.id].transform.rotation;
            // Keeps the view's height but moves it half a unit sideways from the spawn point as
            // seen from the player, then aims the view at the spawn point.
            var l = FindPoint(MainSpawnPoint.transform.position, .5f);
            CameraPoint.transform.position = new Vector3(l.x, CameraPoint.transform.position.y, l.z);
            CameraPoint.transform.LookAt(MainSpawnPoint.transform);
            Lock(() => ReInit((KnifeBetter) tool), 0.7f);
        }
    }

    /// <summary>
    /// Example: a point straight ahead of the player along +z gives angle 0, so the result is c
    /// plus r along +x.
    /// </summary>
    public Vector3 FindPoint(Vector3 c, float r)
    {
        var dir = c - Player.Me.transform.position;
        // Rotating the right axis by the player's heading puts the result on a side of the point, not
        // between the player and it.
        var ang = Quaternion.FromToRotation(Vector3.forward, dir).eulerAngles.y;
        return c + Quaternion.AngleAxis(ang, Vector3.up) * Vector3.right * r;
    }

    /// <summary>
    /// Makes the container kinematic so the knife works on a still body. toRegister must be a
    /// non-null KnifeBetter.
    /// </summary>
    public void ReInit(IMovable toRegister = null)
    {
        PhysicsController.MoveRigidbody.isKinematic = true;
        activeTool = (KnifeBetter) toRegister;
        activeTool.StartSlice();
    }

    public override void Update()
    {
        base.Update();
        // The side check uses world height, so turning the container over swaps which side is
        // active.
        if (top.transform.position.y > bottom.transform.position.y)
            ChangeSide(true);
        else ChangeSide(false);
    }

    private void ChangeSide(bool onTop)
    {
        top.gameObject.SetActive(onTop);
        bottom.gameObject.SetActive(!onTop);
        TopContext.enabled = onTop;
        BottomContext.enabled = !onTop;
    }

    public override void OnLeftClick()
    {
        // Only the context whose enabled flag ChangeSide set receives the action.
        var cDatas = gameObject.GetComponents<ContextObjectData>().ToList();

        if (Player.Me.ActiveMovable == null)
        {
            // With empty hands, the action needs the pick-up-containers ability; when something is
            // held, that item's context data is the source.
            if (Player.Me.HasAbilityForSchool(PlayerActionAbility.PickUpContainers))
                ContextStrategyController.Me.Execute(null, cDatas.Find(x => x.enabled));
        }
        else
        {
            var srcData = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
            ContextStrategyController.Me.Execute(srcData, cDatas.Find(x => x.enabled));
        }
    }

    public override void ChangeActiveLate(bool active)
    {
        base.ChangeActiveLate(active);

        // When deactivated outside context control, the knife is picked back up; on completion its
        // colliders are restored and its slicer disabled.
        if (!active && !ContextStrategyController.Me.IsUseContextControll)
        {
            ActionsManager.Me.Pick(activeTool, () =>
            {
                activeTool.EnableColliders();
                activeTool.slicer.enabled = false;
            }, null, true);
        }
    }
}
