/*
 * Shows an end-of-game window. Opening it fills the continue label from localization and starts a
 * routine that waits out a fixed realtime lock. The routine then polls each frame for a button
 * press, fires the animator's Exit trigger and closes the window after a second realtime wait.
 */
using System.Collections;
using UnityEngine;

public class GameEndUI : CS.GUI.GUIGenericWindow
{
    [SerializeField]
    private Animator animator;
    [SerializeField] private float lockTime = 3f;
    [SerializeField] private AutoLocalizedTextMeshProUGUI intercommLabel;
    [SerializeField] private AutoLocalizedTextMeshProUGUI continueInfoLabel;
    [SerializeField] private float intercommExitTime = 20.5f;
    [SerializeField] private string continueGameInfoLocID = "";
    [SerializeField] private string continueInfoLabelLocalizationKey = "";

    public override void OpenWindow()
    {
        base.OpenWindow();
        ContinueGame();
    }

    [ContextMenu("Start Routine")]
    void ContinueGame()
    {
        if (continueInfoLabel != null)
        {
            continueInfoLabel.text = LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(this.continueInfoLabelLocalizationKey));
        }

        // Each call starts a new coroutine, so the context-menu entry can run one alongside a
        // routine that is already going.
        StartCoroutine(ContinueGameRoutine());
    }
    
    IEnumerator ContinueGameRoutine()
    {
        // The lock expires even while time scale is zero; with lockTime 3, no press is read for
        // the first three seconds.
        yield return new WaitForSecondsRealtime(lockTime);
        bool end = false;

        while (end == false)
        {
            // Polled once per frame; the loop ends on the first frame this returns true.
            end = Game.Input.BakingTutorialTrigger.GetButtonDown(false);
            yield return null;
        }
        
        animator.SetTrigger("Exit");

        // Realtime wait that gives the exit animation time before the window closes; it also
        // finishes while time scale is zero.
        yield return new WaitForSecondsRealtime(intercommExitTime);

        CloseWindow();
    }

    void UpdateLabel()
    {
        intercommLabel.text = continueGameInfoLocID;
    }

    void UnlockUI()
    {
        blockInput = false;
        Game.KitchenServices.KitchenInput.CursorLocked = true;
        Game.KitchenServices.KitchenInput.CursorVisible = false;
    }
}
