/*
 * Checks knife cutting of a tomato part two ways. One test calls KnifeCut directly, with a plane,
 * on a part given the shipped tomato's stats. The other plays it out: the knife bought into the
 * hand cuts a tomato that the player clicks. Both tests require the two halves to add up to the
 * whole's 120, each half to record one cut, and no logged errors. The second test also requires
 * the cut event to fire once and the knife to stay in hand after the player leaves the cut
 * context.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class Career3CutTests
{
	[Fact]
	public void AKnifeCutSplitsThePartInTwoWhoseMassAndQuantityAddUpToTheWhole()
	{
		using var errors = new LoggedErrors();
		Career2Kitchen.Start();
		new GameObject("Products").AddComponent<StandardProductsManager>();
		// A shipped tomato (120 g), as a bought product makes its part.
		ProductGroup tomato = ProductsManager.Me.GetProductGroup(1);
		ProductPart part = Object.Instantiate(Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, "1")).GetComponent<ProductPart>();
		// The part takes its stats from the product group, not the prefab, so the 120 the asserts
		// rely on is the group's quantity.
		part.stats = tomato.stats.CloneToPartStats(tomato.id, tomato.type, tomato.stats.quantity);
		// Mass is read before the cut so the halves' masses can be summed and compared with it.
		float mass = part.PhysicsController.MoveRigidbody.mass;
		EngineLoop.Step(2);

		// A quarter of the way across the 10 cm part.
		List<ProductPart> cut = part.KnifeCut(part.Sliceable.GetPlaneInLocalSpace(new Vector3(-0.025f, 0f, 0f), Vector3.right));

		Assert.Equal(2, cut.Count);
		// The halves must hold separate stats objects; with a shared one, changing one half's
		// quantity would change the other's.
		Assert.NotSame(cut[0].stats, cut[1].stats);
		Assert.Equal(mass, cut[0].PhysicsController.MoveRigidbody.mass + cut[1].PhysicsController.MoveRigidbody.mass, 4);
		Assert.Equal(120f, cut[0].stats.quantity + cut[1].stats.quantity, 3);
		// The part spans -0.05 to 0.05, so a plane at x = -0.025 leaves 0.025 of 0.1 on one side.
		// The smaller half is therefore a quarter: 120 × 0.25 = 30.
		Assert.Equal(30f, Mathf.Min(cut[0].stats.quantity, cut[1].stats.quantity), 0);
		Assert.Equal(1, cut[0].Sliceable.CutCount);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheKnifeBoughtIntoTheHandCutsTheTomatoItIsClickedOnInTwo()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		KnifeBetter knife = (KnifeBetter)Game.KitchenServices.ObjectsFactory.CreateTool(201, Player.Me.MainSpawnPoint, false, true);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)knife && !knife.IsMoving, 300));
		// A tomato lies under the knife in hand; the player clicks it.
		ProductPart tomato = Career2CheckoutTests.Part(1, knife.transform.position - new Vector3(0f, 0.3f, 0f));
		EngineLoop.Step(2);
		var cut = new List<ProductPart>();
		// OnCut is a static event, so it is unsubscribed in finally; otherwise it would keep
		// adding to this list in later tests.
		KnifeBetter.OnCut += cut.Add;
		try
		{
			tomato.OnLeftClick();
			// A cut destroys the clicked tomato, and Unity's null comparison then reports it as
			// null.
			Assert.True(EngineLoop.StepUntil(() => tomato == null, 300));
		}
		finally
		{
			KnifeBetter.OnCut -= cut.Add;
		}
		// The player steps back out of the cut.
		Input.SetMouseButton(1, true);
		EngineLoop.Step();
		Input.SetMouseButton(1, false);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 300));
		Assert.Empty(errors.All);

		Assert.Single(cut);
		// Destroyed entries compare equal to null under Unity, so only live halves are counted.
		List<ProductPart> halves = knife.cuttedParts.Where(p => p != null).ToList();
		Assert.Equal(2, halves.Count);
		Assert.Equal(120f, halves[0].stats.quantity + halves[1].stats.quantity, 3);
		Assert.All(halves, p => Assert.Equal(1, p.Sliceable.CutCount));
		Assert.Same(knife, Player.Me.ActiveMovable);
	}
}
