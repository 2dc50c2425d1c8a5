/*
 * Moves a FillingDecorationTool to a snap point on the destination and plays a fill or pour-out
 * animation. With a FillingContainerComponent, the tool is filled from it first; a closed
 * container is opened for the fill and closed again, while an open one only plays the fill
 * animation. Without that component the tool plays its pour-out animation instead. In each branch
 * the callback and CloseCurrentContext run after Context_FillingDuration in real time.
 */
using System.Collections;
using UnityEngine;
using Baking;

public class FillingDecorationToolStrategy : FillingToolsBaseStrategy
{
	private MovablePhysics srcMovablePhysics;
	private FillingContainerComponent FillingContainerComponent { get; set; }
	private TrashSpawnPoint TrashSpawnPoint { get; set; }
	private float FillValue { get; set; }

	public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, System.Action callback)
	{
		base.ExecuteContext(srcData, destData, strategy, callback);

		FillingContainerComponent = DestData.GetComponent<FillingContainerComponent>();
		srcMovablePhysics = SrcData.GetComponent<MovablePhysics>();
		
		// Returns at once, initialized, when the source has no FillingDecorationTool, or when a
		// container with capacity above zero is present together with a trash spawn point.
		if (FillingDecorationTool == null || (FillingContainerComponent != null && !(FillingContainerComponent.CurrentCapacity <= 0f) && TrashSpawnPoint != null))
		{
			Initialize(true);
			return this;
		}

		if (FillingContainerComponent != null)
		{
			FillValue = FillingContainerComponent.FillTool(FillingDecorationTool);
		}

		StartCoroutine(FillingCoroutine(() =>
		{
			Initialize(true);
		}));

		return this;
	}

	protected override IEnumerator FillingCoroutine(System.Action callback)
	{
		// True when the container is currently closed; it is then opened for the fill and closed
		// again when the duration ends.
		bool isContainerOpenedByPlayer = FillingContainerComponent != null && !FillingContainerComponent.IsOpened;

		if (FillingContainerComponent != null)
		{
			if (isContainerOpenedByPlayer)
			{
				FillingContainerComponent.OpenCloseContainer();

				yield return base.FillingCoroutine(() =>
				{
					FillingDecorationTool.PlayFillToolAnimation(Context_MoveDuration);
					FillingDecorationTool.ShowPouringWindow(FillValue, false);

					Game.Coroutines.StartWaitForSecondsRealtime(() => 
					{
						FillingContainerComponent.OpenCloseContainer();
						callback?.Invoke();
						LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext();
					}, Context_FillingDuration);
				});
			}
			else
			{
				yield return base.FillingCoroutine(() =>
				{
					FillingDecorationTool.PlayFillToolAnimation(Context_MoveDuration);

					Game.Coroutines.StartWaitForSecondsRealtime(() =>
					{
						callback.Invoke();
						LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext();
					}, Context_FillingDuration);
				});
			}
		}
		else
		{
			yield return base.FillingCoroutine(() =>
			{
				FillingDecorationTool.PlayCareOutAnimation(Context_FillingDuration);

				Game.Coroutines.StartWaitForSecondsRealtime(() =>
				{
					callback.Invoke();
					LanleTix.Singleton<ContextStrategyController>.Me.CloseCurrentContext();
				}, Context_FillingDuration);
			});
		}
	}
}
