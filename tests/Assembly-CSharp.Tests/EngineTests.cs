/*
 * Runs engine helpers through the simulated loop, and each test starts from EngineLoop.Reset. It
 * covers delayed callbacks on CoroutinesService, a SingleObjectPool of clones, an animator that
 * bobs an object on selected axes, the RepairCompanyList singleton with wrapping selection, and
 * the game object path helpers.
 */
using System;
using Coroutines;
using Sushi;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class EngineTests
{
	[Fact]
	public void DelayedActionsFireAfterTheirFramesOrSecondsUnlessStopped()
	{
		EngineLoop.Reset();
		var service = new GameObject("Coroutines").AddComponent<CoroutinesService>();
		int afterFrames = 0;
		int afterNoFrames = 0;
		int afterSeconds = 0;
		int afterStop = 0;
		service.StartWaitForFrames(3, () => afterFrames++);
		service.StartWaitForFrames(0, () => afterNoFrames++);
		service.StartWaitForSeconds(() => afterSeconds++, 0.5f);
		Coroutine stopped = service.StartWaitForNextFrame(() => afterStop++);
		// Stopping through the ref both stops the wait and sets the variable to null.
		service.StopAndClearCoroutine(ref stopped);

		// After two frames the three-frame wait has not fired; the third step fires it.
		EngineLoop.Step(2);
		Assert.Equal(0, afterFrames);
		EngineLoop.Step();
		Assert.Equal(1, afterFrames);
		Assert.Equal(0, afterSeconds);
		// The seconds wait runs on game time, stepped for up to 60 frames until 0.5 s have passed.
		Assert.True(EngineLoop.StepUntil(() => afterSeconds == 1, 60));
		Assert.True(Time.time >= 0.5f);
		Assert.Null(stopped);
		Assert.Equal(0, afterStop);
		Assert.Equal(0, afterNoFrames);
	}

	[Fact]
	public void PoolHandsOutInactiveClonesGrowsOnDemandAndRefusesBadReturns()
	{
		EngineLoop.Reset();
		var template = new GameObject("Plate").AddComponent<PoolableObject>();
		Transform shelf = new GameObject("Shelf").transform;
		Transform counter = new GameObject("Counter").transform;
		// Fills the pool with two clones of the template parented to shelf. Count is what is left
		// to take, and Size is every clone made.
		var pool = new SingleObjectPool<PoolableObject>(2, template, shelf);

		Assert.Equal(2, pool.Count);
		PoolableObject first = pool.Take();
		PoolableObject second = pool.Take();
		Assert.True(first.IsAlive && first.gameObject.activeSelf);
		Assert.Same(shelf, second.transform.parent);
		// With the pool empty, Take(false) throws instead of growing.
		Assert.Throws<InvalidOperationException>(() => pool.Take(false));

		// Take(true, ...) makes a third clone and parents it to the given transform.
		PoolableObject extra = pool.Take(true, counter);
		Assert.Equal(3, pool.Size);
		Assert.Same(counter, extra.transform.parent);

		pool.Put(first);
		Assert.False(first.gameObject.activeSelf);
		// Putting back an object already in the pool throws, as does putting back one the pool
		// never made.
		Assert.Throws<InvalidOperationException>(() => pool.Put(first));
		pool.Put(second);
		pool.Put(extra);
		Assert.Equal(3, pool.Count);
		Assert.Throws<InvalidOperationException>(() => pool.Put(template));
	}

	[Fact]
	public void FloatingObjectBobsAroundItsStartPositionOnTheMaskedAxis()
	{
		EngineLoop.Reset();
		var sign = new GameObject("Sign");
		sign.transform.position = new Vector3(1f, 2f, 3f);
		var animator = sign.AddComponent<TransformPositionSimpleAnimator>();
		// JsonUtility fills the animator's serialized fields: frequency 2, amplitude 0.5 and only
		// the y axis moving. There is no random time offset, so the result can be checked against
		// Time.time.
		JsonUtility.FromJsonOverwrite("{\"frequency\":2,\"amplitude\":0.5,\"positionMask\":{\"x\":0,\"y\":1,\"z\":0},\"applyTimeRandomization\":false}", animator);

		EngineLoop.Step(10);
		Vector3 position = sign.transform.position;
		Assert.Equal(1f, position.x, 4);
		// y = start 2 + sin(time × frequency) × amplitude.
		Assert.Equal(2f + Mathf.Sin(Time.time * 2f) * 0.5f, position.y, 4);
		Assert.Equal(3f, position.z, 4);

		sign.transform.position = new Vector3(9f, 9f, 9f);
		EngineLoop.Step();
		// The animator writes from the position it started at, so moving the object by hand is
		// undone on the next frame.
		Assert.Equal(1f, sign.transform.position.x, 4);
	}

	[Fact]
	public void RepairCompanySelectionIsASingletonThatWrapsBothWays()
	{
		EngineLoop.Reset();
		var managers = new GameObject("Managers");
		var holder = new GameObject("Repairs");
		holder.transform.SetParent(managers.transform);
		var list = holder.AddComponent<RepairCompanyList>();
		var companies = new RepairCompany[3];
		for (int i = 0; i < companies.Length; i++)
		{
			companies[i] = ScriptableObject.CreateInstance<RepairCompany>();
			list.AvibleCompany.Add(companies[i]);
		}

		// Me points at the first list created.
		Assert.Same(list, RepairCompanyList.Me);
		Assert.Same(companies[0], list.SelectedToHire);
		// Going back from 0 wraps to the last of three, 2, and going forward from there wraps to
		// 0.
		list.SelectPrev();
		Assert.Equal(2, list.SelectedCompanyID);
		Assert.Same(companies[2], list.SelectedToHire);
		list.SelectNext();
		Assert.Same(companies[0], list.SelectedToHire);
		// Get wraps its index too, since 4 mod 3 is 1, and it leaves the selection at 0.
		Assert.Same(companies[1], list.Get(4));
		Assert.Equal(0, list.SelectedCompanyID);

		var copy = new GameObject("Copy").AddComponent<RepairCompanyList>();
		Assert.Same(list, RepairCompanyList.Me);
		// A second list does not replace Me; it is destroyed, so Unity's null check on it is
		// false.
		Assert.False(copy);
	}

	[Fact]
	public void ObjectPathsRunFromTheRootDown()
	{
		EngineLoop.Reset();
		var root = new GameObject("Canvas");
		var panel = new GameObject("Panel");
		var button = new GameObject("Button");
		panel.transform.SetParent(root.transform);
		button.transform.SetParent(panel.transform);

		// Names are joined with '/' from the root down; depth counts the parents above, 0 for the
		// root.
		Assert.Equal("Canvas/Panel/Button", button.GetGameObjectPath());
		Assert.Equal("Canvas/Panel", panel.transform.GetGameObjectPath());
		Assert.Equal(2, button.GetGameObjectHierarchyDepth());
		Assert.Equal(0, root.GetGameObjectHierarchyDepth());
	}
}
