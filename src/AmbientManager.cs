/*
 * Plays the ambient audio through MasterAudio: a city bed that can switch between normal, rush and
 * calm variants each in-game hour, a restaurant loop, persistent sounds that follow this object,
 * and a helicopter pass that repeats at random intervals. TurnOn starts them all. The hourly
 * switch and the heli loop start only when the game state has none of the PelneLor, Leaderboards,
 * SuperhotMode and Baking flags. currentType is shared between the start sound and the hourly
 * callback, so the city bed restarts only when the hour moves into a different range.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;
using LanleTix;

public class AmbientManager : TemporalSingleton<AmbientManager> {

    /// <summary>
    /// Each entry is used as a sound name to play and also as a group name in
    /// SetPersistentAmbientSoundsVolume.
    /// </summary>
    [SerializeField] List<string> persistentAmbientSounds = new List<string>();

    [SerializeField] bool playCitySounds = true;
    [Header("City")]
    public Transform CitySoundPosition;
    [ReadOnly]
    public CitySoundTypes currentType;

    public enum CitySoundTypes
    {
        Normal = 0,
        Calm = 1,
        Rush = 2
    }

    /// <summary>
    /// Each Vector2 is an hour range with x inclusive and y exclusive, so 15..20 makes hours 15
    /// through 19 rush hours.
    /// </summary>
    public List<Vector2> RushHourTime = new List<Vector2>() { new Vector2(15, 20) };
    public List<Vector2> CalmHourTime = new List<Vector2>() { new Vector2(11, 13) };

    [SerializeField] bool playHeliSounds = true;
    public Transform StartHeliPoint;
    public Transform EndHeliPoint;
    [Header("Heli")]
    public Vector2 RandomLimitsBetweenHeliSound = new Vector2(120, 240);
    /// <summary>
    /// Seconds the heli sound object takes to move from StartHeliPoint to EndHeliPoint; its sounds
    /// stop when the move ends.
    /// </summary>
    public float DurationTime = 12;

    [HideInInspector]
    private Transform HeliSoundPosition;

    [SerializeField] bool playRestaurantSounds = true;
    [Header("Restaurant")]
    public Transform RestauranceSoundPosition;

    public void TurnOn(){
        SetCitySounds();
        SetRestaurantSound();
        SetPersistentAmbientSounds();
        if(playHeliSounds && IsIncludedByGameState())
            SetHeliPassingBy();
    }


    public void CloseAllSounds(){
        // Stops every coroutine on this component, which ends the heli loop; it is the only
        // coroutine this class starts.
        StopAllCoroutines();
    }

    public void SetVolume(float volume){
        MasterAudio.SetGroupVolume("Ambient_City", volume);
        MasterAudio.SetGroupVolume("Ambient_City_Rush", volume);
        MasterAudio.SetGroupVolume("Ambient_City_Calm", volume);
        MasterAudio.SetGroupVolume("Ambient_Restaurant", volume);
    }

    void SetCitySounds()
    {
        if (!playCitySounds)
            return;

        // The hourly callback is registered only in included states, so in Baking and the other
        // excluded modes the start sound never changes.
        if(IsIncludedByGameState())
            Game.CurrentGameService.Time.Register(TimeEventType.NextHour, SetCitySoundByTime);

        PlayStartCitySound();
    }

    private bool IsIncludedByGameState()
    {
        return !GameManager.Me.GameStateHasFlag(GameState.PelneLor) &&
               !GameManager.Me.GameStateHasFlag(GameState.Leaderboards) &&
               !GameManager.Me.GameStateHasFlag(GameState.SuperhotMode) &&
               !GameManager.Me.GameStateHasFlag(GameState.Baking);
    }

    void SetPersistentAmbientSounds()
    {
        foreach (var ambientSound in persistentAmbientSounds)
            MasterAudio.PlaySound3DFollowTransformAndForget(ambientSound, this.transform);

    }

    void SetRestaurantSound()
    {
        if (!playRestaurantSounds)
            return;
        MasterAudio.PlaySound3DFollowTransformAndForget("Ambient_Restaurant",RestauranceSoundPosition);
    }

    void SetPersistentAmbientSoundsVolume(float volume)
    {
        foreach (var ambientSound in persistentAmbientSounds)
            MasterAudio.SetGroupVolume(ambientSound, volume);
    }

    void PlayStartCitySound()
    {
        if (!playCitySounds)
            return;

        if (GameManager.Me.GameState == GameState.Baking)
            MasterAudio.PlaySound3DFollowTransformAndForget("Ambient_City_Baking", CitySoundPosition);
        else
            MasterAudio.PlaySound3DFollowTransformAndForget("Ambient_City", CitySoundPosition);
        // Because Normal is set here, the first hourly callback restarts the city sound only if
        // the hour falls in a rush or calm range.
        currentType = CitySoundTypes.Normal;
    }

    void SetCitySoundByTime(ITimeService timeService)
    {
        if (!playCitySounds)
            return;

        var localType = CitySoundTypes.Normal;
        foreach (var rushHour in RushHourTime)
        {
            if(timeService.Hour >= rushHour.x && timeService.Hour < rushHour.y)
            {
                localType = CitySoundTypes.Rush;
                break;
            }
        }
        // Calm is checked after rush and overwrites it, so an hour inside both kinds of range
        // plays calm. With the defaults, hour 16 gives Rush, hour 12 gives Calm, and hour 13 gives
        // Normal because the upper bound is exclusive.
        foreach (var calmHour in CalmHourTime)
        {
            if (timeService.Hour >= calmHour.x && timeService.Hour < calmHour.y)
            {
                localType = CitySoundTypes.Calm;
                break;
            }
        }

        if(localType != currentType)
        {
            // Stops everything on CitySoundPosition first, so the old city bed does not overlap
            // the new variant.
            MasterAudio.StopAllSoundsOfTransform(CitySoundPosition);
            switch (localType)
            {
                case CitySoundTypes.Normal:
                    {
                        MasterAudio.PlaySound3DFollowTransformAndForget("Ambient_City", CitySoundPosition);
                        break;
                    }
                case CitySoundTypes.Rush:
                    {
                        MasterAudio.PlaySound3DFollowTransformAndForget("Ambient_City_Rush", CitySoundPosition);
                        break;
                    }
                case CitySoundTypes.Calm:
                    {
                        MasterAudio.PlaySound3DFollowTransformAndForget("Ambient_City_Calm", CitySoundPosition);
                        break;
                    }
                default:
                    break;
            }

            currentType = localType;
        }
    }

    void SetHeliPassingBy()
    {
        CreateHeliTransformObject();
        StartCoroutine(HeliSoundLoop());
    }

    IEnumerator HeliSoundLoop()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(RandomLimitsBetweenHeliSound.x, RandomLimitsBetweenHeliSound.y));
        PlayHeliSound();
        // Yielding the nested enumerator runs it inside this coroutine, so the wait-and-play cycle
        // repeats until the coroutine is stopped.
        yield return HeliSoundLoop();
    }

    [ContextMenu("Play Heli Sound")]
    void PlayHeliSound()
    {
        CreateHeliTransformObject();

        HeliSoundPosition.transform.position = StartHeliPoint.transform.position;

        MasterAudio.PlaySound3DFollowTransformAndForget("Ambient_Heli", HeliSoundPosition);
        HeliSoundPosition.transform.DOMove(EndHeliPoint.transform.position, DurationTime).OnComplete(() =>
        {
            // Stops the heli sound when the tween reaches the end point, DurationTime seconds
            // after it started.
            MasterAudio.StopAllSoundsOfTransform(HeliSoundPosition);
        });
    }

    void CreateHeliTransformObject()
    {
        if(HeliSoundPosition == null)
        {
            HeliSoundPosition = new GameObject().transform;
            HeliSoundPosition.name = "HeliSound";
        }
    }


}
