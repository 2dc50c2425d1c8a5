using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using Recipes.Scoring;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class CareerNewKitchenTests
{
	private const int Tomato = 1;
	private const int CuttingBoard = 21;

	[Fact]
	public void ANewCareerTakesItsFirstOrderWithNoPlateAndGoesBankruptAtAnOrderOnlyOnceItCannotBuyOne()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// No plate lies in the kitchen; the plate stack sells one for less than the cash.
		Assert.Equal(0, PlateCounter.Me.PlatesCount);

		SpecialModeScene.PassPreparation();
		Assert.True(EngineLoop.StepUntil(() => RecipesManager.Me.currentRecipes.Count > 0, 3000));
		EngineLoop.Step(2);
		Assert.False(Game.KitchenServices.KitchenInput.IsLocked);
		Assert.False(BankruptAnimation.Me.gameObject.activeSelf);

		// With the cash below a plate's price, the next order bankrupts the kitchen.
		PlayerStats.Me.ForceSetCash(Game.Configurations.Common.Prices.GetPrice(100, AssetBundleType.CONTAINERS) - 1f);
		int orders = RecipesManager.Me.currentRecipes.Count;
		Assert.True(EngineLoop.StepUntil(() => RecipesManager.Me.currentRecipes.Count > orders, 20000));
		Assert.True(Game.KitchenServices.KitchenInput.IsLocked);
		Assert.True(BankruptAnimation.Me.gameObject.activeSelf);
		Assert.Empty(errors.All);
	}

	// The player holds the knife over the cutting board: the context moves it with the arrow keys (or the mouse) and
	// the special action (F) brings it down through what lies on the board.
	[Fact]
	public void FourCutsWithTheKnifeOnTheCuttingBoardSliceATomatoIntoPiecesThatTomatoSlicesScoresPerfect()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// The cutting board, sold among the utensils, and the knife lie on the counter before the player.
		Container board = Game.KitchenServices.ObjectsFactory.CreateContainer(CuttingBoard, new Vector3(0f, 0f, 3f), Vector3.one, Quaternion.identity);
		KnifeBetter knife = (KnifeBetter)Game.KitchenServices.ObjectsFactory.CreateTool(201, new Vector3(0.6f, 0f, 3f), Quaternion.identity, Vector3.one);
		Assert.IsType<SliceContainer>(board);

		// A tomato from the pantry onto the board, then the knife in hand and a click on the board.
		PlayerInput.ClickOn(ProductsManager.Me.ProductsInScene.First(p => p.ID == Tomato));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable is ProductPart part && !part.IsMoving, 300));
		var tomato = (ProductPart)Player.Me.ActiveMovable;
		PlayerInput.ClickOn(board);
		Assert.True(EngineLoop.StepUntil(() => board.Parts.Contains(tomato) && !tomato.IsMoving, 300));
		PlayerInput.ClickOn(knife);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)knife && !knife.IsMoving, 300));
		PlayerInput.ClickOn(board);
		Assert.True(EngineLoop.StepUntil(() => ContextStrategyController.Me.CurrentStrategy?.Context is ControlSquareStrategy, 300));

		// Four cuts, a fifth of the tomato apart.
		Bounds whole = tomato.GetComponent<MeshCollider>().bounds;
		var cuts = new List<ProductPart>();
		KnifeBetter.OnCut += cuts.Add;
		try
		{
			for (int k = 1; k <= 4; k++)
			{
				float z = whole.min.z + whole.size.z * k / 5f;
				float way = Mathf.Sign(z - knife.transform.position.z);
				Input.SetAxis("Mouse Y", 0.25f * way);
				Assert.True(EngineLoop.StepUntil(() => (knife.transform.position.z - z) * way >= 0f, 600));
				Input.SetAxis("Mouse Y", 0f);
				Input.SetKey(KeyCode.F, true);
				EngineLoop.Step();
				Input.SetKey(KeyCode.F, false);
				Assert.True(EngineLoop.StepUntil(() => cuts.Count == k && ContextStrategyController.Me.CurrentStrategy?.Context is ControlSquareStrategy, 300));
			}
		}
		finally
		{
			KnifeBetter.OnCut -= cuts.Add;
		}
		// The right click takes the knife back into the hand.
		PlayerInput.Click(1);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 300));

		List<ProductPart> pieces = Object.FindObjectsOfType<ProductPart>().Where(p => p.ID == Tomato).ToList();
		Assert.Equal(5, pieces.Count);
		Assert.Equal(120f, pieces.Sum(p => p.stats.quantity), 1);
		DishComponentQualityRequirements slices = Game.Configurations.Common.Recipes.FindRecipe(1).components.Single(c => c.name == "TomatoSlices").qualityRequirements.Single(r => r.productID == Tomato);
		Assert.All(pieces, p => Assert.Equal(ProductScoreOutcomeType.Perfect, p.stats.GetTechnicalScore(slices, out _, out _).ScoreOutcomeType));
		Assert.Same(knife, Player.Me.ActiveMovable);
		Assert.Empty(errors.All);
	}
}
