/*
 * Fills a cake with the filling decoration tool when the context opens, then plays the fill
 * animation and pouring window for the configured duration before closing the context. A missing
 * tool or cake, or a cake that is already filling, makes it initialize at once without filling.
 * Only a cake whose decoration phase is None gets filled.
 */
using System.Collections;
using Baking;
using LanleTix;

public class BakingFillingDecorationStrategy : FillingToolsBaseStrategy
{
    private Cake Cake { get; set; }

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Cake = destData.GetComponent<Cake>();

        // On this early path Initialize(true) runs at once and no filling coroutine is started.
        if (FillingDecorationTool == null || Cake == null || Cake.IsFilling)
        {
            Initialize(true);
            return this;
        }

        // Any other phase skips filling but still sends the context-entered notification below.
        if (Cake.DecorationPhase == DecorationPhase.None)
        {
            FillingDecorationTool.FillCake(Cake);
            StartCoroutine(FillingCoroutine(() =>
            {
                Initialize(true);
            }));
        }

        Game.Services.GetService<BakingService>()?.OthersEvents?.NotifyCakeFillingContextEntered();

        return this;
    }

    protected override IEnumerator FillingCoroutine(System.Action callback)
    {
        yield return base.FillingCoroutine(() =>
        {
            FillingDecorationTool.PlayFillAnimation(Context_FillingDuration);
            FillingDecorationTool.ShowPouringWindow(Cake.FillingValue, true);
            // After FillingDuration seconds of real time, the trigger returns to normal, the
            // callback runs and then the context closes.
            Game.Coroutines.StartWaitForSecondsRealtime(() =>
            {
                FillingDecorationTool.BackTrigerToNormal(Context_FillingDuration);
                callback?.Invoke();
                ContextStrategyController.Me.CloseCurrentContext();
            }, Context_FillingDuration);
        });
    }

    protected override void OnComplete()
    {
        try
        {
            base.OnComplete();
            // Stops any filling coroutine still pending; exceptions from base completion or here
            // are swallowed.
            this.StopAllCoroutines();
        }
        catch { }
    }
}
