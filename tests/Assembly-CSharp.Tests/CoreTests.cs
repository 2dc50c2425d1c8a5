/*
 * Tests small core utilities. These are SHA-256 hashing to an uppercase hex string and on to an
 * integer, a binary heap over IHeapItem nodes, the growable TurboList, and an InitializationQueue
 * that completes only when every part has reported.
 */
using System;
using System.Collections.Generic;
using DranoRia.MuffinSlicer;
using Initialization;
using Xunit;

public class CoreTests
{
	/// <summary>
	/// Compares by Cost alone, so the heap's order below is by cost.
	/// </summary>
	private class PathNode : IHeapItem<PathNode>
	{
		public int Cost;

		public int Index { get; set; }

		public int CompareTo(PathNode other)
		{
			return Cost.CompareTo(other.Cost);
		}
	}

	/// <summary>
	/// Holds on to the queue's callback until the test calls Finish, so the test decides when, and
	/// in which order, each part reports.
	/// </summary>
	private class PendingPart : IInitializable
	{
		public Action Finish;

		public bool Initialized { get; private set; }

		public void Initialize(Action initialized)
		{
			Finish = () =>
			{
				Initialized = true;
				initialized();
			};
		}

		public void Deinitialize()
		{
		}
	}

	[Fact]
	public void HashesAreUppercaseSha256AndTurnIntoSevenDigitNumbers()
	{
		string hash = HashEncoding.CalculateHash("abc");

		Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", hash);
		// ConvertHashToInt reads the first seven hex digits, BA7816B, as 195527019; a shorter
		// string such as "1234" is read whole as 0x1234.
		Assert.Equal(195527019, HashEncoding.ConvertHashToInt(hash));
		Assert.Equal(0x1234, HashEncoding.ConvertHashToInt("1234"));
		// The comparison is case-sensitive, so the lowercase copy does not match.
		Assert.False(HashEncoding.CompareHashes(hash, hash.ToLowerInvariant()));
	}

	[Fact]
	public void HeapHandsOutItemsHighestFirstAndReordersAnUpdatedOne()
	{
		var heap = new Heap<PathNode>(8);
		var nodes = new List<PathNode>();
		foreach (int cost in new[] { 5, 1, 9, 3, 7 })
		{
			var node = new PathNode { Cost = cost };
			nodes.Add(node);
			heap.Add(node);
		}
		nodes[1].Cost = 8;
		// Raising node 1's cost from 1 to 8 and calling Update moves it up, so it comes out
		// second.
		heap.Update(nodes[1]);

		var order = new List<int>();
		while (heap.Count > 0)
		{
			order.Add(heap.RemoveFirst().Cost);
		}

		Assert.Equal(new[] { 9, 8, 7, 5, 3 }, order);
	}

	[Fact]
	public void TurboListGrowsByHalfPlusTheAddedArrayAndClearKeepsStorage()
	{
		var list = new TurboList<int>(10);
		list.AddArray(new[] { 1, 2, 3, 4, 5 });
		list.AddArray(new[] { 6, 7, 8, 9, 10, 11, 12, 13 });

		Assert.Equal(13, list.Count);
		// Adding 8 items to a 10-slot array holding 5 grows it by half the old size plus the added
		// length: 10 + 5 + 8 = 23.
		Assert.Equal(23, list.array.Length);
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 }, list.ToArray());

		list.Clear();
		list.AddArray(new[] { 40 });
		Assert.Equal(new[] { 40 }, list.ToArray());
		// Clear resets the count but keeps the old storage, so index 1 still reads the 2 written
		// before.
		Assert.Equal(2, list[1]);
	}

	[Fact]
	public void InitializationCompletesOnlyAfterTheLastPartReports()
	{
		var queue = new InitializationQueue();
		var first = new PendingPart();
		var second = new PendingPart();
		queue.Add(first);
		queue.Add(second);
		int completed = 0;

		queue.InitializeAll(() => completed++);
		// The second part reporting first does not complete the queue; only the last one to report
		// does.
		second.Finish();
		Assert.Equal(0, completed);

		first.Finish();
		Assert.Equal(1, completed);
	}
}
