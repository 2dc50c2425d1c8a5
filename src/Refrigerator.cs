/*
 * Drives a refrigerator's doors: after the scene loads it collects the child Door components,
 * starts a positional hum sound and hooks door open and close events. Opening any door turns off
 * an input-blocking collider and raises the hum group volume. Closing a door resets the volume and
 * turns the blocker back on only when every door is shut. A fixed-step coroutine watches for a
 * destroyed door and then turns the blocker off for good. The blocker's active flag is saved per
 * fridgeId and reapplied on load.
 */
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;

public class Refrigerator : ProductsStorageBase, ISaveable
{
    [SerializeField] private int fridgeId;
    
    public BoxCollider _doorInputBlocker;

    [SerializeField] private string _soundName;
    [SerializeField] private float _volume, _openDoorVolume;
    
    private Door[] _doors;

    private Coroutine _checkingDoorBlocker;

    private PlaySoundResult _sound;

    private HingeDestructable _hingeDestructable;
    
    /// <summary>
    /// Set to true when CheckingDoorBlocker starts and cleared once a door is gone.
    /// </summary>
    private bool _shouldCheckBlocker;
    public bool SaveInDefaultSave => true;
    public int SavePriority => 700;

    private void Start()
    {
        // Setup waits for the scene load to complete, so the doors and sound are set up after
        // loading rather than in Start itself.
        LanleTix.Singleton<GameManager>.Me.OnLoadSceneComplete += Initialize;
    }

    private void Awake()
    {
        Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
        
        Game.SaveLoadManager.RegisterToSave(this);
    }

    private void Initialize()
    {
        _hingeDestructable = GetComponent<HingeDestructable>();

        if (_hingeDestructable != null)
        {
            _hingeDestructable.OnStartRepair += OnStartRepair;
        }
        
        _sound = MasterAudio.PlaySound3DAtTransform(_soundName, transform, _volume);

        InitializeDoors();

        // A check still running from an earlier load is stopped, so only one coroutine polls the
        // doors.
        if (_checkingDoorBlocker != null)
        {
            StopCoroutine(_checkingDoorBlocker);
        }
        _shouldCheckBlocker = true;
        _checkingDoorBlocker = StartCoroutine(CheckingDoorBlocker());
    }

    private void OnStartRepair()
    {
        InitializeDoors();
    }

    private void InitializeDoors()
    {
        // Collected again on repair as well, so doors present after a repair are in the array and
        // get handlers.
        _doors = GetComponentsInChildren<Door>();
        
        foreach (var door in _doors)
        {
            door.OnDoorOpen += OnDoorOpen; 
            door.OnDoorClose += OnDoorClose;
        }
    }
    
    private System.Collections.IEnumerator CheckingDoorBlocker()
    {
        while (_shouldCheckBlocker)
        {
            yield return new WaitForFixedUpdate();
            
            // Unity's overloaded == treats destroyed doors as null, so a single destroyed door
            // disables the blocker and ends the loop.
            if (_doors.Any(value => value == null))
            {
                if (_doorInputBlocker != null)
                {
                    _doorInputBlocker.gameObject.SetActive(false);
                }

                if (_checkingDoorBlocker != null)
                {
                    StopCoroutine(_checkingDoorBlocker);
                    _checkingDoorBlocker = null;
                }
                
                _shouldCheckBlocker = false;
            }
        }
    }

    public void TriggerDoors(bool open)
    {
        foreach (var door in _doors)
        {
            door.OnLeftClick();
        }
    }

    private void OnDoorClose()
    {
        // Returns the hum to its base volume; _openDoorVolume applies after a door opens.
        MasterAudio.SetGroupVolume(_soundName, _volume);
        // The blocker comes back only once every door reports closed; with two doors, closing one
        // while the other is still open leaves it off.
        if (_doors.All(value => value.IsDoorOpened == false) && _doorInputBlocker != null)
        {
            _doorInputBlocker.gameObject.SetActive(true);
        }
    }

    private void OnDoorOpen()
    {
        if (_doorInputBlocker != null)
        {
            _doorInputBlocker.gameObject.SetActive(false);
        }

        MasterAudio.SetGroupVolume(_soundName, _openDoorVolume);
    }

    void OnDestroy()
    {
        LanleTix.Singleton<GameManager>.Me.OnLoadSceneComplete -= Initialize;
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
        
        Game.SaveLoadManager.UnregisterFromSave(this);
    }
    
    public ISavePack SaveYourself()
    {
        return new FridgeSave().Set(this);
    }

    public class FridgeSave : ISavePack
    {
        public int fridgeId;
        public bool doorsBlocked;

        public virtual FridgeSave Set(Refrigerator fridge)
        {
            // Without a fridge or blocker the pack keeps its defaults, fridgeId 0 and doorsBlocked
            // false.
            if (fridge == null || fridge._doorInputBlocker == null)
                return this;

            fridgeId = fridge.fridgeId;
            doorsBlocked = fridge._doorInputBlocker.gameObject.activeSelf;

            return this;
        }
        
        public void AfterLoad()
        {
            // Matches the loaded pack to a fridge in the scene by fridgeId; the first match gets
            // the saved blocker state.
            var fridge = Game.KitchenServices?.ObjectContainer
                .GetObjects<Refrigerator>()
                .FirstOrDefault(f => f.fridgeId == fridgeId);

            if (fridge != null && fridge._doorInputBlocker != null)
            {
                fridge._doorInputBlocker.gameObject.SetActive(doorsBlocked);
            }
        }

        public void BeforeSave() { }

        public bool BinaryData(out int id, out byte[] data)
        {
            id = int.MinValue;
            data = null;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data) { }
    }
}
