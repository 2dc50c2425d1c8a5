/*
 * Slows the whole game while the player stands still during a leaderboard run and eases back to
 * normal speed when they move. Start switches the player and context strategy to unscaled time and
 * subscribes to the leaderboard start event. From then on, each Update eases Time.timeScale and
 * scales fixedDeltaTime and walk speed by the same factor.
 */
using CS.GUI;
using UnityEngine;

public class GallaRixTimeController : MonoBehaviour
{
    /// <summary>
    /// Target time scale while the player is not moving.
    /// </summary>
    [SerializeField]
    private float idleTimeScale = 0.02f;

    [SerializeField]
    private float customWalkSpeed = 8000f;

    [SerializeField]
    private float timeScaleLerpMultiplier = 5f;

    /// <summary>
    /// Mirrors Time.timeScale for display in the Inspector only.
    /// </summary>
    [SerializeField, ReadOnly]
    private float currentTimeScale;

    /// <summary>
    /// The fixed step captured in Start. Every later fixedDeltaTime is derived from this value, not
    /// from the previous frame's.
    /// </summary>
    private float StartValueOfFixedDeltaTime
    {
        get;
        set;
    }

    private bool LeaderboardsStarted
    {
        get;
        set;
    }

    private void Start()
    {
        StartValueOfFixedDeltaTime = Time.fixedDeltaTime;
        Player.Me.WalkSpeed = customWalkSpeed;
        Player.Me.HandSpawnPoint.AddKeepTransformInsteadJoint = true;
        Player.Me.UseUnscaledDeltaTime = true;
        ContextStrategyController.Me.UseUnscaledTime = true;
        LeaderboardsManager.Me.Started += HandleOnTimerStarted;
    }
    private void OnDestroy()
    {
        if (LeaderboardsManager.Me != null)
        {
            LeaderboardsManager.Me.Started -= HandleOnTimerStarted;
        }
    }
    private void HandleOnTimerStarted()
    {
        LeaderboardsStarted = true;
    }

    /// <summary>
    /// Scaling only runs once the run has started and the UI is initialized, out of countdown and
    /// with the pause menu closed.
    /// </summary>
    private void Update()
    {
        if (LeaderboardsStarted && LeaderboardsUI.Me != null && LeaderboardsUI.Me.IsInitialized && !LeaderboardsUI.Me.IsDuringCountdown && !GUIKitchen.Me.pauseMenu.IsActive)
        {
            UpdateTimeScale();
        }
    }

    private void UpdateTimeScale()
    {
        // Leaves time alone when something else has frozen it.
        if (Time.timeScale == 0f)
        {
            return;
        }

        float targetTimeScale = Player.Me.CurrentSpeed > 0 ? 1f : idleTimeScale;

        // Eases toward the target by a fraction of unscaled frame time, e.g. about 0.083 per frame
        // at 60 fps with the multiplier at 5.
        Time.timeScale = Mathf.Lerp(Time.timeScale, targetTimeScale, Time.unscaledDeltaTime * timeScaleLerpMultiplier);
        Time.fixedDeltaTime = StartValueOfFixedDeltaTime * Time.timeScale;

        // Since fixedDeltaTime / start equals timeScale, walk speed scales with time, e.g. 4000 at
        // scale 0.5.
        Player.Me.WalkSpeed = customWalkSpeed * Time.fixedDeltaTime / StartValueOfFixedDeltaTime;

        currentTimeScale = Time.timeScale;
    }
}
