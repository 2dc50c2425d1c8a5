/*
 * Runs a slicing minigame. Sliceable objects are thrown up in front of the camera, pulled down by
 * a force that grows with the score, and destroyed when their lifetime runs out or a bomb is
 * sliced. ExecuteContext either starts play at once or waits for a tutorial screen, which can
 * start play or close the context. StartMinigame subscribes to slice and controller events, swaps
 * in a virtual cursor and starts the spawning coroutine, which keeps running until OnComplete
 * stops it. FixedUpdate applies the force and ages the bodies, while pause, game over and restart
 * set flags that the spawner, the physics step and input handling all read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Configuration;
using CS.GUI;
using DarkTonic.MasterAudio;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using LanleTix;
using ControllerType = Rewired.ControllerType;

public class CookingNinjaMinigameStrategy : BaseContextStrategy
{
    /// <summary>
    /// Shared scratch list. Bodies are collected here first and disposed after the loop ends,
    /// because DisposeOfBody removes entries from spawnedRigidbodiesWithAliveTimes, and a foreach
    /// over that list would fail if it changed during iteration.
    /// </summary>
    private readonly List<Rigidbody> bodiesScheduledForDisposal = new List<Rigidbody>();

    /// <summary>
    /// Pairs a spawned sliceable with the seconds it has been alive. Body is the key DisposeOfBody
    /// uses to find and drop the pair.
    /// </summary>
    private class SliceableSpawnResult
    {
        private readonly NinjaSliceable sliceable;
        public float aliveTime;

        public SliceableSpawnResult(NinjaSliceable sliceable, float aliveTime)
        {
            this.sliceable = sliceable;
            this.aliveTime = aliveTime;
        }

        public Rigidbody Body
        {
            get { return sliceable.Rigidbody; }
        }
    }

    private const string WHOOSH_SOUND = "CookingNinja_Whoosh";

    /// <summary>
    /// Static so other code can read it through FakeGravity. StartMinigame sets it with the plain
    /// magnitude. After that it is only recomputed inside FixedUpdate's loop, so it changes only
    /// while at least one body is alive.
    /// </summary>
    private static Vector3 fakeGravity;

    private Transform fpsCameraTransform;

    private List<SliceableSpawnResult> spawnedRigidbodiesWithAliveTimes;
    private float spawnPosHorizontalOffset;
    private CookingNinjaCursor virtualCursor;
    private CookingNinjaMinigameManager minigameManager;
    private CookingNinjaConfigurationNode.CookingNinjaMinigameSettings minigameSettings;
    private bool isMinigameOver;
    private bool isMinigamePaused;
    private bool isMinigameStarted;
    private Action contextCallback;

    public static Vector3 FakeGravity
    {
        get { return fakeGravity; }
    }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData,
        ContextObjectData destData,
        ContextStrategies strategy,
        Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);
        InitializeMembers(srcData, callback);

        Singleton<Hintorial>.Me.Register(HintorialType.CookingNinja, a => ShowTutorial(a));

        // When Raise returns false, no tutorial is shown and play starts here. Otherwise the
        // registered ShowTutorial handler starts play later, using the callback saved in
        // InitializeMembers.
        if (!Singleton<Hintorial>.Me.Raise(HintorialType.CookingNinja, null))
        {
            StartMinigame(callback);
        }

        return this;
    }

    private void InitializeMembers(ContextObjectData srcData, Action callback)
    {
        // Kept because on the tutorial path the minigame is started from a UI callback, after
        // ExecuteContext has already returned.
        contextCallback = callback;
        isMinigameStarted = false;
        minigameManager = srcData.GetComponent<CookingNinjaMinigameManager>();
        minigameSettings = Game.Configurations.Common.CookingNinja.MinigameSettings;
        spawnedRigidbodiesWithAliveTimes = new List<SliceableSpawnResult>();
        fpsCameraTransform = Camera.main.transform;
    }

    private void StartMinigame(Action callback)
    {
        minigameManager.ResetScore();
        minigameManager.LoadHighScore();
        minigameManager.RefreshScoreUI();

        NinjaSliceable.ObjectSliced += OnObjectSliced;
        Game.Input.OnControllerChanged += OnControllerChangedHandler;
        fakeGravity = minigameSettings.GravityMagnitude * -fpsCameraTransform.up;

        isMinigameOver = false;
        isMinigamePaused = false;
        Strategy.BlockExitInput = true;

        Game.KitchenServices.KitchenInput.SetCursor(false, false);
        virtualCursor = Instantiate(minigameSettings.VirtualCursor).GetComponent<CookingNinjaCursor>();
        virtualCursor.SetEnabled(true);

        GUIKitchen.Me.cookingNinjaUI.ShowScoreUI();
        GUIKitchen.Me.cookingNinjaUI.InjectHandlers(OnMinigameRestart, OnMinigameResumed);
        
        // Set only once play really starts. Until then FixedUpdate does nothing and Update ignores
        // the cancel button.
        IsInitialized = true;
        isMinigameStarted = true;

        if (callback != null)
        {
            callback();
        }

        StartCoroutine(ObjectsSpawningRoutine());
    }

    private void ShowTutorial(HintorialArgs a)
    {
        GUIKitchen.Me.cookingNinjaUI.ShowTutorialScreen(() =>
        {
            MasterAudio.PlaySoundAndForget(WHOOSH_SOUND);
            StartMinigame(contextCallback);
        }, () =>
        {
            Singleton<Hintorial>.Me.Reset(HintorialType.CookingNinja);
            ContextStrategyController.Me.CloseCurrentContext();
        });
    }

    protected override void OnComplete()
    {
        base.OnComplete();

        // Stops the spawner, and any bunch in progress, before the bodies are cleared, so nothing
        // new appears after cleanup.
        StopAllCoroutines();

        NinjaSliceable.ObjectSliced -= OnObjectSliced;
        Game.Input.OnControllerChanged -= OnControllerChangedHandler;
        GUIKitchen.Me.cookingNinjaUI.HideScoreUI();
        GUIKitchen.Me.cookingNinjaUI.HidePopupScreen();
        minigameManager.SaveHighScore();
        GameManager.Me.UnPauseTimeScale();
        if (virtualCursor != null)
        {
            Destroy(virtualCursor.gameObject);
        }

        Game.KitchenServices.KitchenInput.SetCursor(false, false);

        // Every live body is destroyed, in two passes for the same reason as in FixedUpdate.
        foreach (SliceableSpawnResult pair in spawnedRigidbodiesWithAliveTimes)
        {
            bodiesScheduledForDisposal.Add(pair.Body);
        }

        foreach (Rigidbody body in bodiesScheduledForDisposal)
        {
            DisposeOfBody(body);
        }

        bodiesScheduledForDisposal.Clear();
    }

    protected override void Update()
    {
        // Cancel closes the context from the pause or game-over screen. The return stops the check
        // below from pausing again on the same press.
        if (isMinigamePaused || isMinigameOver)
        {
            if (Game.Input.UICancel.GetButtonDown(false, "button_close"))
            {
                ContextStrategyController.Me.CloseCurrentContext();
                return;
            }
        }

        // During play the same button pauses the game instead.
        if (!isMinigameOver && isMinigameStarted)
        {
            if (Game.Input.UICancel.GetButtonDown(false, "button_close"))
            {
                OnMinigamePaused();
            }
        }
    }

    protected override void FixedUpdate()
    {
        if (isMinigamePaused || !isMinigameStarted)
        {
            return;
        }

        // The curve maps the current score to a speed modifier. The force uses its square, so a
        // modifier of 2 gives four times the downward pull. SpawnSingle also scales impulses by 2,
        // so the arcs keep the same shape but play out twice as fast.
        float scoreBasedObjectSpeedModifier = minigameSettings.SliceablesSpeedMultiplierOverScore
            .Evaluate(minigameManager.CurrentScore);
        float scoreBasedObjectSpeedModifierSquared = scoreBasedObjectSpeedModifier * scoreBasedObjectSpeedModifier;
        foreach (SliceableSpawnResult objectWithAliveTime in spawnedRigidbodiesWithAliveTimes)
        {
            fakeGravity = -fpsCameraTransform.up *
                     (minigameSettings.GravityMagnitude * scoreBasedObjectSpeedModifierSquared);
            objectWithAliveTime.Body.AddForce(fakeGravity);
            objectWithAliveTime.aliveTime += Time.fixedDeltaTime;

            float scoreBasedLifetimeModifier = minigameSettings.SliceablesSpeedMultiplierOverScore.Evaluate(minigameManager.CurrentScore);
            // Lifetime shrinks by the same modifier. With a modifier of 2 and a lifetime of 3
            // seconds, a body is scheduled for disposal after 1.5 seconds alive.
            if (objectWithAliveTime.aliveTime * scoreBasedLifetimeModifier >
                minigameSettings.SpawnedObjectLifetimeSeconds)
            {
                bodiesScheduledForDisposal.Add(objectWithAliveTime.Body);
            }
        }

        foreach (Rigidbody body in bodiesScheduledForDisposal)
        {
            DisposeOfBody(body);
        }

        bodiesScheduledForDisposal.Clear();
    }

    private Rigidbody GetNewBodyForThrowing()
    {
        // The spawn point sits ahead of and below the camera. It then shifts sideways by a random
        // amount of up to half the spawn line width either way, and that offset is kept in a field
        // for SpawnSingle.
        Vector3 position = (fpsCameraTransform.position + fpsCameraTransform.forward * minigameSettings.CameraForwardOffset)
                           - fpsCameraTransform.up * minigameSettings.CameraDownwardOffset;
        spawnPosHorizontalOffset = UnityEngine.Random.Range(-minigameSettings.SpawnLineWidth / 2, minigameSettings.SpawnLineWidth / 2);
        position += fpsCameraTransform.right * spawnPosHorizontalOffset;
        List<NinjaSliceable> prefabsForSpawning = minigameSettings.PrefabsForSpawning;
        NinjaSliceable newBody =
            Instantiate(prefabsForSpawning[UnityEngine.Random.Range(0, prefabsForSpawning.Count)], position, Quaternion.identity);
        newBody.Init(minigameManager);
        // Rotating about the cross product by the angle between the two vectors turns the prefab's
        // slice-plane normal, in world space, onto the camera's right axis.
        Vector3 ninjaObjectSlicingPlaneNormal = newBody.transform.rotation * newBody.SlicePlaneNormal;
        newBody.transform.Rotate(Vector3.Cross(ninjaObjectSlicingPlaneNormal, fpsCameraTransform.right),
            Vector3.Angle(ninjaObjectSlicingPlaneNormal, fpsCameraTransform.right));
        //Очень важное вращение, благодаря которому мы получаем случайное направление лезвия, но при этом параллельности лезвия экрану 
        newBody.transform.Rotate(fpsCameraTransform.forward, UnityEngine.Random.Range(0, 360f));

        spawnedRigidbodiesWithAliveTimes.Add(new SliceableSpawnResult(newBody, 0));

        return newBody.Rigidbody;
    }

    private void DisposeOfBody(Rigidbody body)
    {
        // Drops the tracking pair before destroying the GameObject, so FixedUpdate no longer ages
        // or pushes it.
        spawnedRigidbodiesWithAliveTimes.RemoveAll(pair => pair.Body == body);
        Destroy(body.gameObject);
    }

    private void OnObjectSliced(NinjaSliceable.SliceableType type)
    {
        switch (type)
        {
            case NinjaSliceable.SliceableType.Regular:
                minigameManager.IncreaseScore();
                break;
            // A bomb ends the run and clears every live body at once. Only regular objects raise
            // the score.
            case NinjaSliceable.SliceableType.Bomb:
                OnMinigameOver();
                DisposeOfAllActiveObjects();
                break;
        }
    }

    private void OnMinigameOver()
    {
        GUIKitchen.Me.cookingNinjaUI.ShowGameOverScreen();
        isMinigameOver = true;
        minigameManager.SaveHighScore();
        virtualCursor.SetEnabled(false);
        // The system cursor is shown for the popup only when the current controller is not a
        // joystick.
        Game.KitchenServices.KitchenInput.SetCursor(false, Game.Input.CurrentControllerType != ControllerType.Joystick);
    }

    private void OnMinigameRestart()
    {
        // Clearing this flag is enough to resume spawning, because the spawning coroutine keeps
        // polling through game over instead of stopping.
        isMinigameOver = false;
        GUIKitchen.Me.cookingNinjaUI.HidePopupScreen();
        minigameManager.ResetScore();
        minigameManager.RefreshScoreUI();
        GameManager.Me.UnPauseTimeScale();
        virtualCursor.SetEnabled(true);
        Game.KitchenServices.KitchenInput.SetCursor(false, false);
        MasterAudio.PlaySoundAndForget(WHOOSH_SOUND);
    }

    private void OnMinigamePaused()
    {
        isMinigamePaused = true;
        GUIKitchen.Me.cookingNinjaUI.ShowPauseScreen();
        GameManager.Me.PauseTimeScale();
        virtualCursor.SetEnabled(false);
        Game.KitchenServices.KitchenInput.SetCursor(false, Game.Input.CurrentControllerType != ControllerType.Joystick);
    }

    private void OnMinigameResumed()
    {
        isMinigamePaused = false;
        GUIKitchen.Me.cookingNinjaUI.HidePopupScreen();
        GameManager.Me.UnPauseTimeScale();
        virtualCursor.SetEnabled(true);
        Game.KitchenServices.KitchenInput.SetCursor(false, false);
        MasterAudio.PlaySoundAndForget(WHOOSH_SOUND);
    }

    private void OnControllerChangedHandler(ControllerType controllerType)
    {
        // Hides the cursor and clears the UI selection first. It then shows the cursor again only
        // for a non-joystick controller, and only while a pause or game-over popup is up.
        Game.KitchenServices.KitchenInput.PlayerMovementEnabled = false;
        Game.KitchenServices.KitchenInput.SetCursor(false, false);
        EventSystem.current.SetSelectedGameObject(null);
        Game.KitchenServices.KitchenInput.SetCursor(false, controllerType != ControllerType.Joystick &&
                                                           (isMinigamePaused || isMinigameOver));
    }

    private IEnumerator ObjectsSpawningRoutine()
    {
        WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
        while (true)
        {
            // While paused or over, the loop only waits one frame at a time, so spawning resumes
            // as soon as the flags clear.
            if (isMinigameOver || isMinigamePaused)
            {
                yield return endOfFrame;
            }
            else
            {
                // The curve gives a bunch probability p, and Random.value >= 1 − p holds about p
                // of the time. For example, p = 0.3 passes for values from 0.7 up.
                if (UnityEngine.Random.value >= 1 - minigameSettings.ProbabilityOfBunchSpawnOverScore.Evaluate(minigameManager.CurrentScore))
                {
                    // The whole bunch is awaited before the normal delay starts.
                    yield return StartCoroutine(SpawnMultiple());
                }
                else
                {
                    SpawnSingle();
                }

                float waitTime = minigameSettings.DelayBetweenSpawnsOverScore.Evaluate(minigameManager.CurrentScore);
                yield return new WaitForSeconds(waitTime);
            }
        }
    }

    private void SpawnSingle()
    {
        Rigidbody body = GetNewBodyForThrowing();
        float throwAngle = UnityEngine.Random.Range(-minigameSettings.ThrowAngle / 2f, minigameSettings.ThrowAngle / 2f);
        // Maps the spawn offset to −1..1. With a width of 4 and an offset of 1 the ratio is 0.5,
        // so half of AnglePadding is added, and throws from either side lean by an amount that
        // grows toward the edges.
        float positionOffsetRatio = spawnPosHorizontalOffset / minigameSettings.SpawnLineWidth * 2f;
        float anglePadding = Mathf.LerpUnclamped(0f, minigameSettings.AnglePadding, positionOffsetRatio);
        Vector3 direction = fpsCameraTransform.up;
        Vector3 rotationAxis = fpsCameraTransform.forward;
        direction = Quaternion.AngleAxis(anglePadding, rotationAxis) * direction;
        direction = Quaternion.AngleAxis(throwAngle, rotationAxis) * direction;
        // Расчет силы броска:
        float throwForce = UnityEngine.Random.Range(minigameSettings.ObjectThrowForceMin, minigameSettings.ObjectThrowForceMax);
        //Раз прокачка ускоряет объекты и уменьшает время между появлениями, это свойство увеличивает количество брошенных объектов в секунду, а это слишком
        //для наших игроков. Поэтому введем коэффициент компенсации - если мы уменьшаем задержку, толкаем объект сильнее
        float delayBasedForce = minigameSettings.SliceablesSpeedMultiplierOverScore.Evaluate(minigameManager.CurrentScore);
        body.AddForce(direction * (throwForce * delayBasedForce), ForceMode.Impulse);
    }

    private IEnumerator SpawnMultiple()
    {
        // Bunch size and spacing are read once at the start, so score gained during a bunch does
        // not change them. A wait also follows the last object.
        int amountToSpawn = Mathf.RoundToInt(minigameSettings.BunchSizeOverScore.Evaluate(minigameManager.CurrentScore));
        float waitBetweenSpawns = minigameSettings.DelayBetweenSpawnsInBunchOverScore.Evaluate(minigameManager.CurrentScore);
        for (int i = 0; i < amountToSpawn; i++)
        {
            SpawnSingle();
            yield return new WaitForSeconds(waitBetweenSpawns);
        }
    }

    /// <summary>
    /// Same two-pass disposal as in OnComplete, used when a bomb ends the run.
    /// </summary>
    private void DisposeOfAllActiveObjects()
    {
        foreach (SliceableSpawnResult pair in spawnedRigidbodiesWithAliveTimes)
        {
            bodiesScheduledForDisposal.Add(pair.Body);
        }

        foreach (Rigidbody body in bodiesScheduledForDisposal)
        {
            DisposeOfBody(body);
        }

        bodiesScheduledForDisposal.Clear();
    }
}
