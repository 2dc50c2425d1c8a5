/*
 * Scene-wide hub for the fire simulation. Fire, FireSprinkler, FireLight and LightSwitch
 * components register here, and each frame Update derives OverallBurnHeat from the registered
 * fires. That value drives the fire sound's start, fade-out, volume and averaged position. Past
 * thresholds from FireData, it also starts sprinklers, sets light switches and stops floor fires.
 * The class also hands out fire particles, finds fires by range or ID, and saves the fire list
 * through the save manager it joins in Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

public class FireManager : TemporalSingleton<FireManager>, ISaveable
{
    [SerializeField] private FireData _data;
    
    public bool FloorIsBurnable;
    private List<FireSprinkler> _sprinklers;
    private List<Fire> _fires;
    private List<FireLight> _fireLights;
    private List<LightSwitch> _lightSwitches = new List<LightSwitch>();

    public Transform soundPosition;//pozycja dźwięku ognia z uwzglednieniem wielu punktów ognia
    private bool soundWasActivated;
    
    
    #region Properties

    public FireData Data
    {
        get
        {
            // When none is assigned in the Inspector, it logs an error and loads the asset from
            // Resources, so later reads return the loaded one.
            if (_data == null)
            {
                Debug.LogErrorFormat("{0} should have attached fire data. Load default fire data.", gameObject.name);
                _data = Resources.Load<FireData>("FireData/FireData");
            }

            return this._data;
        }
    }

    public ParticleSystem MovableFireParticle
    {
        get
        {
            // The fallback only fills an empty slot in Data. The particle system returned comes
            // from QualityManager's VFX for this fire type.
            if (Data.MovableFireParticles == null)
            {
                Debug.LogErrorFormat("{0} should have attached movable fire particle system. Load default particles.", Data.name);
                Data.MovableFireParticles = Resources.Load<ParticleSystem>("FireData/Particles/DefaultFire");
            }

            return QualityManager.Me.GetVFX(VFXType.FireMovable).GetParticleSystem();
        }
    }
    public ParticleSystem FloorFireParticle
    {
        get
        {
            if (Data.FloorFireParticles == null)
            {
                Debug.LogErrorFormat("{0} should have attached floor fire particle system. Load default particles.", Data.name);
                Data.FloorFireParticles = Resources.Load<ParticleSystem>("FireData/Particles/DefaultFire");
            }

            return QualityManager.Me.GetVFX(VFXType.FireFloor).GetParticleSystem();
        }
    }

    /// <summary>
    /// True when at least one registered sprinkler reports it is running.
    /// </summary>
    public bool IsAnySpriklerActive => _sprinklers.Any(value => value.SprinklerActive);
    /// <summary>
    /// Share of registered fires that are burning floor fires, from 0 to 1, recomputed in Update.
    /// </summary>
    public float OverallBurnHeat { get; private set; }

    #endregion

    #region Save
    public bool SaveInDefaultSave => true;
    public int SavePriority => 311;

    #endregion
	
    public ISavePack SaveYourself()
    {
        // Packs the current fire list for the save system.
        return new FireSave(_fires);
    }

    void Update()
    {
        // Nothing runs until at least one fire has registered, which also keeps the division below
        // away from zero.
        var fires = _fires == null ? 0 : _fires.Count();
        if (fires == 0)
        {
            return;
        }
        
        float floors = _fires.Count(x => x.BurnableObjectType == BurnableObjectType.Floor && x.IsBurning);
        // Example: 4 registered fires with 1 burning floor fire give 1/4 = 0.25. Movable fires
        // count in the total but never in the numerator.
        OverallBurnHeat = (floors / fires);

        //Dziala dźwięk jeśli jest ogień na mapie
        if (OverallBurnHeat == 0f)
        {
            // With no burning floor fire the sound fades over 2 s, and the flag resets so the
            // sound can start again later.
            DarkTonic.MasterAudio.MasterAudio.FadeOutAllOfSound("Fire", 2f);
            soundWasActivated = false;
            return;
        }
        else if(!soundWasActivated && IsAnyFireBurining())
        {
            // soundWasActivated stops the sound from being started again every frame while fires
            // keep burning.
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransform("Fire", soundPosition);
            soundWasActivated = true;
        }

        CalculateSoundPosition();
        
        //Głośnsoc silnego ognia.
        DarkTonic.MasterAudio.MasterAudio.SetGroupVolume("Fire", OverallBurnHeat *5f);
       
        // Only inactive sprinklers are started with the configured working time, so running ones
        // keep their current timer.
        if (_sprinklers != null && _sprinklers.Count > 0 &&  OverallBurnHeat >= _data.MaxHeatTresholdForSprinklers)
        {
            foreach (FireSprinkler sprinkler in _sprinklers)
            {
                if (!sprinkler.SprinklerActive)
                {
                    sprinkler.ActivateSprinkler(_data.SprinklersWorkingTime);
                }
            }
        }
        
        if (_lightSwitches.Count > 0 && OverallBurnHeat >= _data.TresholdToTurnOffAllLights)
        {
            foreach (var lightSwitch in _lightSwitches)
            {
                 // Runs on every switch each frame while the heat stays at or above the threshold.
                 lightSwitch.sw.Mode = 0;
            }
        }

        // At or above the sprinkler threshold, every non-null thermal checker of every floor fire
        // is told to stop. The heat is then zeroed for the rest of this frame, and the next Update
        // recomputes it.
        if (OverallBurnHeat >= _data.MaxHeatTresholdForSprinklers)
        {
            var enumerateFires = _fires.Where(x => x.BurnableObjectType == BurnableObjectType.Floor);
            foreach (var fire in enumerateFires)
            {
                foreach (var thermal in fire.ThermalAreaCheckers.Where(x => x != null))
                {
                    thermal.StopFire();
                    OverallBurnHeat = 0;
                }
            }
        }
    }

    //Docelowa pozycja dźwięku to średnia w ognia pożaru będąca na mapie.
    private void CalculateSoundPosition()
    {
        var position = Vector3.zero;

        var numberOfFires = 0;
        
        for (int i = 0; i < this._fires.Count; i++)
        {
            if (!this._fires[i].IsBurning) continue;

            position += _fires[i].transform.position;
            numberOfFires++;
        }
                
        // Averages the positions of burning fires only: fires at (0,0,0) and (2,0,4) give (1,0,2).
        // With none burning, the point stays at the origin.
        if (numberOfFires > 0)
        {
            position *= 1f / numberOfFires;
        }   
        
        
        if (soundPosition == null)
        {
            // Creates an empty GameObject on first use when no sound anchor is assigned, and the
            // fire sound follows this transform.
            soundPosition = new GameObject().transform;
        }

        soundPosition.position = position;
        
        
    }
    
    public bool IsAnyFireBurining()
    {
        // Linear scan that returns on the first burning fire.
        foreach (Fire fire in _fires)
        {
            if (fire.IsBurning)
            {
                return true;
            }
        }

        return false;
    }

    public ParticleSystem GetParticleByType(FireType type)
    {
        // Any type other than Movable gets the floor particle.
        switch (type)
        {
            case FireType.Movable:
                return this.MovableFireParticle;

            default:
                return this.FloorFireParticle;
        }
    }

    public List<Fire> GetFiresInRange(Vector3 lightPosition, float range)
    {
        // Keeps floor fires only, burning or not, whose distance is within range, boundary
        // included.
        return _fires.Where(x => x.BurnableObjectType == BurnableObjectType.Floor).Where(x => Vector3.Distance(lightPosition, x.transform.position) <= range).ToList();
    }

    public ParticleSystem CreateParticle(ParticleSystem particle, Transform parent)
    {
        // Instantiates a copy and resets its local transform so it sits at the parent's origin
        // with unit scale and no rotation.
        var createdParticle = Instantiate(particle);
        createdParticle.transform.SetParent(parent);
        createdParticle.transform.localScale = Vector3.one;
        createdParticle.transform.localRotation = Quaternion.identity;
        createdParticle.transform.localPosition = Vector3.zero;
        return createdParticle;
    }

    public void PlayFire(int id, float time)
    {
        // Looks up the ID set by AssingIDtoAll. Simulate fast-forwards the particle by time
        // seconds before Play, so it appears to have burned that long already.
        var fire = _fires.Find(x => x.ID == id);
        fire.Play();
        fire.Particle.Simulate(time);
        fire.Particle.Play();
        fire.IsBurning = true;
    }

    #region Register items

    #region Init and deinit

    protected override void Init()
    {
        base.Init();
        // Registering here and unregistering in OnSingletonDestroy tie the save entry to this
        // singleton's lifetime.
        Game.SaveLoadManager.RegisterToSave(this);
    }

    protected override void OnSingletonDestroy()
    {
        base.OnSingletonDestroy();
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    #endregion

    public void Register(object item)
    {
        // Dispatches on runtime type and creates each list on first registration. Items of any
        // other type are ignored.
        switch (item)
        {
            case Fire _:
                _fires = _fires == null ? new List<Fire>() : _fires;
                _fires.Add(item as Fire);
                break;

            case FireSprinkler _:
                _sprinklers = _sprinklers == null ? new List<FireSprinkler>() : _sprinklers;
                _sprinklers.Add(item as FireSprinkler);
                break;

            case FireLight _:
                _fireLights = _fireLights == null ? new List<FireLight>() : _fireLights;
                _fireLights.Add(item as FireLight);
                break;
                
            case LightSwitch _:
                _lightSwitches = _lightSwitches == null ? new List<LightSwitch>() : _lightSwitches;
                _lightSwitches.Add(item as LightSwitch);
                break;
        }
    }

    public void Unregister(object item)
    {
        // Mirrors Register for the same four types; other objects are ignored.
        switch (item)
        {
            case Fire _:
                _fires.Remove(item as Fire);
                break;
            
            case FireSprinkler _:
                _sprinklers.Remove(item as FireSprinkler);
                break;
            
            case FireLight _:
                _fireLights.Remove(item as FireLight);
                break;
            
            case LightSwitch _:
                _lightSwitches.Remove(item as LightSwitch);
                break;
        }
    }
    #endregion

    [ContextMenu("Assign unique ID to all fires on scene")]
    public void AssingIDtoAll()
    {
        // FindObjectsOfType returns only active fires, and IDs 0 to n-1 follow the order it
        // returns them in.
        var allFires = FindObjectsOfType<Fire>().ToList();

        int id = 0;
        foreach (var fire in allFires)
        {
            fire.ID = id;
            id++;
        }
    }
}
