/*
 * Lets the player set the sushi knife's cutting angle before a cut, based on which products the
 * piece on the cutting board can become. ExecuteContext looks the cut-possible piece up in the
 * sushi cut configuration. Fish is left as it is, a piece with no nigiri result is turned to None,
 * one with no standard result to Right, and one with both waits for player input. While waiting,
 * Update polls input each frame unless a rotation animation is running, which blockRotate signals.
 * Rotations go one step at a time through None.
 */
using Sushi;
using UnityEngine;

public class SetSushiKnifeAngleStrategy : BaseContextStrategy
{
    /// <summary>
    /// Configuration value meaning a cut piece has no product of that kind.
    /// </summary>
    public const int NONE_PRODUCT_ID = -1;
    private const int FISH_PRODUCT_ID = 6064;
    private const string ROTATE_LEFT_HINT_ID = "cut_for_maki";
    private const string ROTATE_RIGHT_HINT_ID = "cut_for_sashimi";

    private SushiCutContextKnifeController contextKnifeController;
    
    public float Context_RotationTime { get; set; }

    /// <summary>
    /// Set while SwitchKnifeRotation animates and cleared in its callback; Update skips input
    /// handling while it is true, so a new rotation cannot start mid-animation.
    /// </summary>
    public bool blockRotate;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_RotationTime = GetFloatPropertyValue(strategy, nameof(Context_RotationTime));
        contextKnifeController = destData.GetComponent<SushiCutContextKnifeController>();

        if (contextKnifeController == null)
        {
            Debug.LogError("Sushi knife state is null. Early return");
            Initialize(true);
            return this;
        }
        
        // Reset here so a value left from an earlier run does not suppress input handling.
        blockRotate = false;

        FishCuttingBoard fishCuttingBoard = DestData.GetComponent<FishCuttingBoard>();
        if (!fishCuttingBoard.TryGetCutPossibleMovable(out ProductPart cutMovable))
        {
            Initialize(true);
            return this;
        }

        if (Game.Configurations.Sushi.SushiCutProducts.TryFind(cutMovable.ID, out var data))
        {
            // Fish pieces keep the knife's current angle; the rotation is marked as set without
            // any rotation step.
            if (data.MainProductID == FISH_PRODUCT_ID)
            {
                contextKnifeController.IsRotationSet = true;
                Initialize(true);
            }
            else if (data.NigiriProductID == NONE_PRODUCT_ID)
            {
                RotateToDirection(SushiKnifeRotationMode.None, () =>
                {
                    contextKnifeController.IsRotationSet = true;
                    Initialize(true);
                });
            }
            else if (data.StandardProductID == NONE_PRODUCT_ID)
            {
                RotateToDirection(SushiKnifeRotationMode.Right, () =>
                {
                    contextKnifeController.IsRotationSet = true;
                    Initialize(true);
                });
            }
            else
            {
                // Both results are possible, so the strategy stays open until the cut button in
                // Update completes it.
                Initialize(false);
            }
        }
        else
        {
            Initialize(true);
        }

        return this;
    }

    protected override void Update()
    {
        if (Strategy.IsComplete || blockRotate)
        {
            return;
        }

        CheckAvailableActions();
    }

    private void CheckAvailableActions()
    {
        // Only two moves are offered: Right to None with the left input, and None to Right with
        // the right input. In any other mode neither applies and only the cut button is checked.
        if (contextKnifeController.CurrentRotationMode == SushiKnifeRotationMode.Right &&
            Game.Input.RotateKnifeLeft.GetButtonDown(true, ROTATE_LEFT_HINT_ID))
        {
            // From Right, the left input only brings the knife back to None, the middle angle
            // between the two side angles.
            RotateToDirection(SushiKnifeRotationMode.None, null);
        }

        else if (contextKnifeController.CurrentRotationMode == SushiKnifeRotationMode.None &&
                 Game.Input.RotateKnifeRight.GetButtonDown(true, ROTATE_RIGHT_HINT_ID))
        {
            RotateToDirection(SushiKnifeRotationMode.Right, null);
        }

        else if (SushiCutStrategy.CutButton.GetButtonDown(true, "context_13"))
        {
            contextKnifeController.IsRotationSet = true;
            Strategy.Complete();
        }
    }

    /// <summary>
    /// Example: from Left with target Right, the first step goes to None. Its callback sees that
    /// None differs from Right and recurses, the second step goes from None to Right, and only then
    /// is finishedCallback invoked.
    /// </summary>
    void RotateToDirection(SushiKnifeRotationMode targetRotDir, System.Action finishedCallback)
    {
        if (contextKnifeController.CurrentRotationMode == targetRotDir)
        {
            finishedCallback?.Invoke();
            return;
        }

        // The knife moves one step at a time: from None it goes straight to the target, from Left
        // or Right it goes back to None first and then continues on to the target.
        SushiKnifeRotationMode modeToSwitchOn = contextKnifeController.CurrentRotationMode == SushiKnifeRotationMode.None
            ? targetRotDir
            : SushiKnifeRotationMode.None;

        // Cleared in the callback before the recursive call, which sets it again for the next
        // step.
        blockRotate = true;

        contextKnifeController.SwitchKnifeRotation(modeToSwitchOn, Context_RotationTime, () =>
        {
            blockRotate = false;
            if (modeToSwitchOn != targetRotDir)
            {
                RotateToDirection(targetRotDir, finishedCallback);
                return;
            }
            finishedCallback?.Invoke();
        });
    }
}
