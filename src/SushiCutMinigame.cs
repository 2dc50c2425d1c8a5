/*
 * Runs a sequence of knife cuts over a fixed list of cut points and reports which cuts were made
 * cleanly. A cut input counts as incorrect if the knife is still travelling to the next point,
 * unless a perk lets timing be ignored. The cut animation locks input until it ends, then
 * SingleCut advances the index and either moves the knife controller on or ends the game. Ending
 * builds a result, runs Cleanup and then raises Finished, while Abort runs only Cleanup. Once
 * IsActive is false, further input or Abort throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using Sushi;

public class SushiCutMinigameParameters
{
    /// <summary>
    /// Seconds the knife takes to travel between cut points; also passed to
    /// SwitchKnifePositionStarted.
    /// </summary>
    public float switchPositionDuration;
}

public class SushiCutMinigameResult
{
    /// <summary>
    /// One entry per cut point, true unless that cut was made while the knife was moving.
    /// </summary>
    public List<bool> cutCorrectStatus;
}

public class SushiCutMinigame
{
    public event Action CutPerformed;
    public event Action<SushiCutMinigameResult> Finished;
    public event Action<bool> CutInputLockedChanged;
    public event Action<float> SwitchKnifePositionStarted;

    private readonly SushiCutContextKnifeController sushiCutKnifeController;
    private readonly List<Vector3> cutPoints;
    private readonly KnifeBetter knife;
    private readonly SushiCutMinigameParameters parameters;
    private Sequence cutSequence;

    public bool IsActive { get; private set; }
    /// <summary>
    /// Valid only while currentCutIndex is below the point count; SingleCut checks this before
    /// reading it.
    /// </summary>
    private Vector3 CurrentCutPoint => cutPoints[currentCutIndex];
    public int CurrentCutIndex => currentCutIndex;
    public int TotalCutCount => cutPoints.Count;
    public IReadOnlyList<bool> CutCorrectStatus => cutCorrectStatus;
    public bool CanIgnoreCutTiming { get; private set; }
    private int currentCutIndex;

    /// <summary>
    /// Raises CutInputLockedChanged only on an actual change, so setting the same value again is
    /// silent.
    /// </summary>
    public bool CutInputLocked
    {
        get => cutInputLocked;
        set
        {
            if (value != cutInputLocked)
            {
                cutInputLocked = value;
                CutInputLockedChanged?.Invoke(value);
            }
        }
    }
    private bool cutInputLocked;

    private bool isSwitchingPosition;
    private readonly List<bool> cutCorrectStatus;

    public SushiCutMinigame(
        KnifeBetter knife,
        SushiCutContextKnifeController sushiCutKnifeController,
        List<Vector3> cutPoints,
        SushiCutMinigameParameters parameters
    )
    {
        SetVariableRequired(ref this.knife, knife, nameof(knife));
        SetVariableRequired(ref this.sushiCutKnifeController, sushiCutKnifeController, nameof(sushiCutKnifeController));
        SetVariableRequired(ref this.cutPoints, cutPoints, nameof(cutPoints));
        SetVariableRequired(ref this.parameters, parameters, nameof(parameters));

        if (cutPoints.Count < 1)
        {
            throw new ArgumentException("cutPoints has no elements. This is not a valid argument.");
        }

        currentCutIndex = 0;
        cutCorrectStatus = new List<bool>(cutPoints.Count);
        // Every cut starts as correct; only TriggerIncorrectCut turns an entry false, so the list
        // keeps one entry per cut point.
        cutCorrectStatus.AddRange(Enumerable.Repeat(true, cutPoints.Count));
        CanIgnoreCutTiming = SkillSystem.IsPerkUnlocked<SushiKnifeSpecialist>();


        sushiCutKnifeController.SetCorrectCutPossibleActive(true);
        sushiCutKnifeController.SetIncorrectCutPossibleActive(false);


        IsActive = true;
    }

    private void SetVariableRequired<T>(ref T variableToSet, T variableInput, string variableName)
    {
        if (variableInput == null)
        {
            throw new ArgumentNullException(variableName);
        }

        variableToSet = variableInput;
    }

    public void ProcessCutInput()
    {
        if (!IsActive)
        {
            throw new InvalidOperationException("Can't process cut input if not active.");
        }

        if (cutInputLocked)
        {
            return;
        }

        // A press while the knife travels counts as incorrect unless CanIgnoreCutTiming is set;
        // for example, pressing while it moves to the second point marks entry 1 false.
        if (!isSwitchingPosition || CanIgnoreCutTiming)
        {
            TriggerCorrectCut();
        }
        else
        {
            TriggerIncorrectCut();
        }
    }

    public void Abort()
    {
        if (!IsActive)
        {
            throw new InvalidOperationException("Can't abort SushiCutMinigame because it's not active!");
        }

        Cleanup();
    }

    private void TriggerCorrectCut()
    {
        MasterAudio.PlaySound3DAtTransform("Knife_Cut", sushiCutKnifeController.transform);
        CutInputLocked = true;
        
        sushiCutKnifeController.SetCorrectCutPossibleActive(false);
        sushiCutKnifeController.SetIncorrectCutPossibleActive(false);

        sushiCutKnifeController.KnifeAnimator.PlayCorrectCut(() =>
        {
            CutInputLocked = false;
            SingleCut();
        });
    }

    private void TriggerIncorrectCut()
    {
        cutCorrectStatus[currentCutIndex] = false;
        MasterAudio.PlaySound3DAtTransform("Knife_Cut", sushiCutKnifeController.transform);
        CutInputLocked = true;
        
        sushiCutKnifeController.SetCorrectCutPossibleActive(false);
        sushiCutKnifeController.SetIncorrectCutPossibleActive(false);

        sushiCutKnifeController.KnifeAnimator.PlayIncorrectCut(() =>
        {
            // The guard stops an aborted game from advancing when the animation callback still
            // arrives afterwards.
            if (IsActive)
            {
                CutInputLocked = false;
                SingleCut();
            }
        });
    }

    private void SingleCut()
    {
        cutSequence?.Kill();
        cutSequence = null;

        // Advancing before the length check means the last cut, at index Count-1, moves the index
        // to Count and ends the game.
        currentCutIndex++;
        CutPerformed?.Invoke();
        sushiCutKnifeController.SetCorrectCutPossibleActive(CanIgnoreCutTiming);
        sushiCutKnifeController.SetIncorrectCutPossibleActive(!CanIgnoreCutTiming);
        if (currentCutIndex < cutPoints.Count)
        {
            isSwitchingPosition = true;
            SwitchKnifePositionStarted?.Invoke(parameters.switchPositionDuration);
            sushiCutKnifeController.MoveToPosition(CurrentCutPoint, parameters.switchPositionDuration, () =>
            {
                isSwitchingPosition = false;

                // Lights the correct indicator on arrival only if no cut animation is still
                // holding the input lock.
                sushiCutKnifeController.SetCorrectCutPossibleActive(!cutInputLocked);
                sushiCutKnifeController.SetIncorrectCutPossibleActive(false);
            });
        }
        else
        {
            // The result holds the same list instance, not a copy.
            var result = new SushiCutMinigameResult()
            {
                cutCorrectStatus = cutCorrectStatus
            };

            // Cleanup runs before Finished so IsActive is already false when listeners react.
            Cleanup();

            Finished?.Invoke(result);
        }
    }

    private void Cleanup()
    {
        sushiCutKnifeController.SetCorrectCutPossibleActive(false);
        sushiCutKnifeController.SetIncorrectCutPossibleActive(false);
        sushiCutKnifeController.KnifeAnimator.Abort();

        if (cutSequence != null && cutSequence.IsActive())
        {
            cutSequence.Kill();
            cutSequence = null;
        }

        IsActive = false;
    }
}
