/*
 * Keeps containers on a stand with an ordered list of spawn points. On a left click, the stand
 * first tries to store the player's held container in the first free slot. It accepts the
 * container only when its category is allowed and its mesh bounds fit the height and width limits.
 * Otherwise it hands the player the container from the last filled slot, so slots fill front to
 * back and empty back to front. The stand registers with the kitchen object container on Awake and
 * unregisters on destroy. A save records one ID per slot, and loading re-attaches the containers
 * by their global IDs to the stand with the matching ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ContainersStand : Clickable
{
    [Serializable]
    public class ContainersStandSave : ISavePack, ILoadActionsHandler
    {
        /// <summary>
        /// Compared with the GlobalID of each registered stand in HandleAfterLoadAll to choose
        /// which stand gets the saved slots.
        /// </summary>
        public int containersStandID;
        /// <summary>
        /// Holds one entry per stand spawn point, in slot order, with -1 for an empty slot, so the
        /// list index is the slot index when restoring.
        /// </summary>
        public List<int> savedContainersIDs;

        public ContainersStandSave()
        {
            
        }
        
        public ContainersStandSave(ContainersStand containersStand)
        {
            containersStandID = containersStand.GlobalID;
            savedContainersIDs = containersStand.GetAttachedContainersIDs();
        }

        public void AfterLoad()
        {
            
        }

        public void BeforeSave()
        {
            
        }

        /// <summary>
        /// Reports no binary payload: it returns false with null data and int.MinValue as the ID,
        /// so all state travels in the two fields above.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
            
        }

        /// <summary>
        /// Does nothing when kitchen services or their object container are missing. A stand is
        /// found only if it registered itself, which it does in Awake. Every registered stand whose
        /// GlobalID matches receives the full slot list.
        /// </summary>
        public void HandleAfterLoadAll()
        {
            if (Game.KitchenServices?.ObjectContainer == null)
            {
                return;
            }
            
            var containersStandsEnumerable = Game.KitchenServices.ObjectContainer.GetObjects<ContainersStand>(false);

            foreach (var containersStand in containersStandsEnumerable)
            {
                if (containersStand.GlobalID == containersStandID)
                {
                    containersStand.AttachContainersFromSave(savedContainersIDs);
                }
            }
        }
    }
    

    /// <summary>
    /// Set in the inspector. It is the only link between a stand and its save pack, so two stands
    /// sharing a value would both receive the same saved containers.
    /// </summary>
    [SerializeField]
    private int globalID;
   
    public int GlobalID => globalID;
    
    /// <summary>
    /// Inclusive upper bound on the held container's mesh bounds height (size.y).
    /// </summary>
    [SerializeField]
    private float containerMaximumHeight;
    
    private float ContainerMaximumHeight => containerMaximumHeight;
    
    /// <summary>
    /// Inclusive upper bound compared with the larger of the mesh bounds' x and z sizes.
    /// </summary>
    [SerializeField]
    private float containerMaximumRadius;
    
    private float ContainerMaximumRadius => containerMaximumRadius;
    
    /// <summary>
    /// The held container's category must appear in this list for the stand to accept it.
    /// </summary>
    [SerializeField]
    private List<UtensilCategory> allowedUtensilCategories;
    
    private List<UtensilCategory> AllowedUtensilCategories => allowedUtensilCategories;


    /// <summary>
    /// Ordered slots: storing uses the first empty one, giving uses the last filled one, and saved
    /// IDs follow this order.
    /// </summary>
    [SerializeField]
    private List<SpawnPoint> standSpawnPoints;
    
    private List<SpawnPoint> StandSpawnPoints => standSpawnPoints;
    
    /// <summary>
    /// Null when there is no local player, so the checks below then treat the player as holding
    /// nothing.
    /// </summary>
    private IMovable CurrentlyHeldMovable => Player.Me != null ? Player.Me.ActiveMovable : null;

    /// <summary>
    /// Null when the held movable is not a Container. That blocks taking, and it also blocks
    /// giving, because CurrentlyHeldMovable is still non-null.
    /// </summary>
    private Container CurrentlyHeldContainer => CurrentlyHeldMovable as Container;


    public override void Awake()
    {
        base.Awake();
        // Registration makes the stand findable by HandleAfterLoadAll; OnDestroy removes it again.
        Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
    }

    /// <summary>
    /// Taking is tried first. When a fitting container is held, giving is impossible anyway,
    /// because giving needs empty hands.
    /// </summary>
    public override void OnLeftClick()
    {
        if (CanTakeContainerFromPlayer())
        {
            TakeContainerFromPlayer();
        }
        else if (CanGiveContainerToPlayer())
        {
            GiveContainerToPlayer();
        }
    }
    

    public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
    {
        // With no held container nothing is shown and the base hover is skipped on enter.
        if (over && Player.Me.ActiveContainer == null)
        {
            return;
        }
        
        base.OnHover(over, beforeClick);
        if (over)
        {
            shouldDisplayOnHover = true;
            StartCoroutine(DisplayOnHover(0f));
        }
        else
        {
            shouldDisplayOnHover = false;
        }
    }
    
    /// <summary>
    /// True only for a held Container of an allowed category whose bounds fit; whether a slot is
    /// free is not checked here.
    /// </summary>
    public bool CanTakeContainerFromPlayer()
    {
        return IsCurrentlyHeldContainerCorrect() && ContainerDimensionsAreCorrect(CurrentlyHeldContainer);
    }
    
    /// <summary>
    /// Needs empty hands and at least one filled slot.
    /// </summary>
    public bool CanGiveContainerToPlayer()
    {
        return CurrentlyHeldMovable == null && 
               GetLastNotEmptySpawnPoint() != null;
    }

    /// <summary>
    /// Returns exactly one entry per spawn point, with -1 for a null point or empty slot, so the
    /// index stays equal to the slot index. Example: slots [A with id 7, empty, B with id 9] give
    /// [7, -1, 9].
    /// </summary>
    public List<int> GetAttachedContainersIDs()
    {
        List<int> attachedContainersIDs = new List<int>();

        foreach (SpawnPoint spawnPoint in StandSpawnPoints)
        {
            if (spawnPoint != null && spawnPoint.spawn != null)
            {
                attachedContainersIDs.Add(spawnPoint.spawn.GlobalId);
            }
            else
            {
                attachedContainersIDs.Add(-1);
            }
        }

        return attachedContainersIDs;
    }

    /// <summary>
    /// Restores slot by slot up to the shorter of the slot count and the ID count, so extra IDs or
    /// extra slots are ignored. Entries of -1, IDs with no matching Container and slots already
    /// holding something are all skipped.
    /// </summary>
    public void AttachContainersFromSave(List<int> containersIDs)
    {
        int minCount = Mathf.Min(StandSpawnPoints.Count, containersIDs.Count);
        // Resources.FindObjectsOfTypeAll also returns inactive objects, so the search covers
        // containers that are not currently active.
        var containerSearchList = new List<Container>(Resources.FindObjectsOfTypeAll<Container>());

        for (int i = 0; i < minCount; i++)
        {
            if (containersIDs[i] != -1)
            {
                // The first container with the saved global ID is chosen; any further containers
                // with the same ID are not attached.
                Container container = containerSearchList.Find(container => container.GlobalId == containersIDs[i]);

                if (container != null && StandSpawnPoints[i].spawn == null)
                {
                    StandSpawnPoints[i].RegisterMovable(container);
                }
            }
        }
    }

    public ContainersStandSave SaveYourself()
    {
        return new ContainersStandSave(this);
    }
    
    /// <summary>
    /// Returns at once unless the stand is hovered. The button reads below pass the put or pickup
    /// key name according to which action is currently possible, checking put first.
    /// </summary>
    protected virtual void Update()
    {
        if (!IsHovered)
        {
            return;
        }
        if (CanTakeContainerFromPlayer() && Game.Input.LeftClick.GetButtonDown(true, "tut_put"))
        {
        }
        else if (CanGiveContainerToPlayer() && Game.Input.LeftClick.GetButtonDown(true, "tut_pickup"))
        {
        }
    }

    protected virtual void OnDestroy()
    {
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
    }

    /// <summary>
    /// Only called after CanTakeContainerFromPlayer, which needs a fitting container, not a free
    /// slot; with every slot full nothing is dropped.
    /// </summary>
    private void TakeContainerFromPlayer()
    {
        SpawnPoint spawnPoint = GetFirstEmptySpawnPoint();

        if (spawnPoint != null)
        {
            ActionsManager.Me.Drop(spawnPoint);
        }
    }

    /// <summary>
    /// Picks from the last filled slot, so containers leave in the reverse of the order they were
    /// stored.
    /// </summary>
    private void GiveContainerToPlayer()
    {
        SpawnPoint spawnPoint = GetLastNotEmptySpawnPoint();

        if (spawnPoint != null)
        {
            ActionsManager.Me.Pick(spawnPoint.spawn);
        }
    }
    
    /// <summary>
    /// Rejects before any bounds check when nothing or a non-container is held, so the bounds code
    /// never reads a null container.
    /// </summary>
    private bool IsCurrentlyHeldContainerCorrect()
    {
        if (CurrentlyHeldContainer == null || 
            !AllowedUtensilCategories.Contains(CurrentlyHeldContainer.category))
        {
            return false;
        }

        return ContainerDimensionsAreCorrect(CurrentlyHeldContainer);
    }

    /// <summary>
    /// Measures the held container's mesh bounds: height is size.y and width is the larger of x and
    /// z. Example: size (0.3, 0.5, 0.4) gives height 0.5 and width 0.4, which is accepted when the
    /// limits are at least 0.5 and 0.4.
    /// </summary>
    private bool ContainerDimensionsAreCorrect(Container container)
    {
        Bounds bounds = CurrentlyHeldContainer.PhysicsController.CurrentMesh.bounds;
        
        float containerHeight = bounds.size.y;
        float containerRadius = Mathf.Max(bounds.size.x, bounds.size.z);

        return containerHeight <= ContainerMaximumHeight && 
               containerRadius <= ContainerMaximumRadius;
    }

    /// <summary>
    /// Scans front to back and returns null when every slot is filled.
    /// </summary>
    private SpawnPoint GetFirstEmptySpawnPoint()
    {
        foreach (SpawnPoint spawnPoint in StandSpawnPoints)
        {
            if (spawnPoint.spawn == null)
            {
                return spawnPoint;
            }
        }
        return null;
    }

    /// <summary>
    /// Scans from the end. A null result means all slots are empty, which makes
    /// CanGiveContainerToPlayer false.
    /// </summary>
    private SpawnPoint GetLastNotEmptySpawnPoint()
    {
        for (int i = StandSpawnPoints.Count - 1; i >= 0; i--)
        {
            if (StandSpawnPoints[i].spawn != null)
            {
                return StandSpawnPoints[i];
            }
        }
        return null;
    }
}
