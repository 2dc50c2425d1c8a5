
/*
 * Turns a movable into a fixed end-game piece once it registers to an EndGameSpawnPoint: it plays
 * a delayed 3D sound, blocks pickup, hover UI, saving and outline, raises events and then
 * progresses faction quests. Three static events let listeners follow each movable as it is
 * placed, registered or unregistered.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class EndGameMovable : DummyMovable
{
    [Header("Sounds")]
    [SerializeField] string putAwaySound;
    [SerializeField] float putAwaySoundDelay;
    
    /// <summary>
    /// Static events are shared by every instance, and each passes the movable that raised it.
    /// </summary>
    public static System.Action<EndGameMovable> OnMovablePlaced;
    public static System.Action<EndGameMovable> OnMovableRegistered;
    public static System.Action<EndGameMovable> OnMovableUnregistered;
    
    public override void RegisterToSpawnPoint(SpawnPoint spawnPoint)
    {
        // Checks if correct spawn point type.
        if (spawnPoint is not EndGameSpawnPoint) return;
        
        // SOUND
        MasterAudio.PlaySound3DAtTransform(putAwaySound, transform, pitch: 1, delaySoundTime:putAwaySoundDelay);
        
        // FLAGS
        cantPickup = true;
        ShowUIHover = false;
        SaveIsBlocked = true;
        
        // OUTLINE
        outlineHoverMode = OutlineRenderersMode.None;
        
        // EVENTS
        OnMovablePlaced?.Invoke(this);
        // Placing also raises unregistered, so a listener tracking registered movables drops this
        // one once it is placed.
        OnMovableUnregistered?.Invoke(this);
        
        // PROGRESS QUEST
        Game.CurrentShelterGameService.FactionsService.ProgressQuests();
    }
    
    // Movable overrides.
    public override void OnLeftClick()
    {
        // After placement cantPickup stays set, so every later click is ignored.
        if (cantPickup) return;
        
        // Registered is raised only when the prediction callback reports no collision against the
        // player's main spawn point.
        base.OnLeftClick();
        
        // PREDICT COLLISION
        ActionsManager.Me.PredictCollision(this, Player.Me.MainSpawnPoint, (value) =>
        {
            // If not colliding with spawn points, field etc., movable is peacefully registered.
            if (!value) 
                OnMovableRegistered?.Invoke(this);
        });
    }
    
    // Throwable overrides.
    public override void OnThrow()
    {
        // EVENTS
        OnMovableUnregistered?.Invoke(this);
    }
}
