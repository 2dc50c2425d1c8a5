/*
 * Spawn product that must be open and not in the middle of opening or closing before it can add.
 * The busy flag is set when an open or close starts and cleared in the completion callback, and
 * every path that leaves the product closed ends adding.
 */
using DarkTonic.MasterAudio;

public class OpenableInfiniteSpawnProduct : InfiniteSpawnProduct
{
    private bool duringOpenClose;

    /// <summary>
    /// Readiness depends only on being open and not busy; the base quantity check is not used here.
    /// </summary>
    public override bool AddingReady => IsOpened && duringOpenClose == false;

    public override void OpenCloseBottle(System.Action onEnd = null)
    {
        duringOpenClose = true;
        if (!string.IsNullOrEmpty(customOpenCapSound))
        {
            MasterAudio.PlaySound3DAtTransform(customOpenCapSound, transform);
        }

        OnBeforeOpen(() =>
        {
            duringOpenClose = false;
            // The open state flips only when the opening step completes.
            IsOpened = !IsOpened;

            if (IsOpened == false)
            {
                EndAdd();
            }

            onEnd?.Invoke();
        });
    }

    public override void ForceClose()
    {
        duringOpenClose = true;
        OnBeforeClose(() =>
        {
            duringOpenClose = false;
            IsOpened = false;
            EndAdd();
        });
    }

    public override void ForceOpen()
    {
        duringOpenClose = true;
        OnBeforeOpen(() =>
        {
            duringOpenClose = false;
            IsOpened = true;
        });
    }

}
