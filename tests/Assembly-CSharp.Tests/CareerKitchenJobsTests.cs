using System.Collections.Generic;
using System.Linq;
using CS.GUI.ScreenUI;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class CareerKitchenJobsTests
{
	private static TrashSpawnPoint Bin()
	{
		var bin = CareerScene.Make<TrashSpawnPoint>("Bin");
		bin.gameObject.AddComponent<BoxCollider>();
		bin.transform.position = new Vector3(0f, 0f, 3f);
		return bin;
	}

	[Fact]
	public void AProductInHandClickedOnTheBinIsThrownAway()
	{
		CareerScene.Play();
		TrashSpawnPoint bin = Bin();
		ProductPart tomato = Career2CheckoutTests.Part(1, new Vector3(-1f, 0f, 0f));
		EngineLoop.Step(2);
		Assert.True(ActionsManager.Me.Pick(tomato));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)tomato && !tomato.IsMoving, 200));

		bin.OnLeftClick();

		Assert.True(EngineLoop.StepUntil(() => tomato == null, 200));
		Assert.Null(Player.Me.ActiveMovable);
	}

	[Fact]
	public void APanInHandClickedOnTheBinIsEmptiedIntoItAndStaysInHand()
	{
		CareerScene.Play();
		TrashSpawnPoint bin = Bin();
		Container pan = Career2CheckoutTests.Utensil(101, new Vector3(0f, 0.06f, 0f));
		ProductPart chicken = Career2CheckoutTests.Part(3, new Vector3(2f, 0f, 0f));
		Career2CheckoutTests.Put(pan, chicken);
		Assert.True(ActionsManager.Me.Pick(pan));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)pan && !pan.IsMoving, 200));

		bin.OnLeftClick();

		Assert.True(EngineLoop.StepUntil(() => chicken == null, 300));
		Assert.Empty(pan.Parts);
		Assert.Same(pan, Player.Me.ActiveMovable);
	}

	[Fact]
	public void AShippedPanWithAProductIsCarriedOnACloneOfItsBodyAndPutDownOnACounterKeepsIt()
	{
		CareerScene.Play();
		SpawnPoint counter = CareerScene.Make<SpawnPoint>("Counter");
		counter.transform.position = new Vector3(0f, 0f, 3f);
		Container pan = Career2CheckoutTests.Utensil(101, new Vector3(0f, 0.06f, 0f));
		ProductPart chicken = Career2CheckoutTests.Part(3, new Vector3(2f, 0f, 0f));
		Career2CheckoutTests.Put(pan, chicken);
		Assert.True(ActionsManager.Me.Pick(pan));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)pan && !pan.IsMoving, 200));

		// Held, the pan's body colliders are cloned, and what is in the pan rides on the clone.
		Assert.True(EngineLoop.StepUntil(() => chicken.transform.parent != null && chicken.transform.parent.name == "Body(Clone)", 10));
		GameObject body = chicken.transform.parent.gameObject;
		Assert.NotNull(body.GetComponent<BoxCollider>());
		Vector3 held = pan.transform.position;
		Player.Me.transform.position += new Vector3(1f, 0f, 1f);
		EngineLoop.Step(2);
		Assert.NotEqual(held, pan.transform.position);
		Assert.Equal(pan.transform.position, body.transform.position);
		Assert.Same(body.transform, chicken.transform.parent);

		counter.OnLeftClick();
		Assert.True(EngineLoop.StepUntil(() => counter.spawn == (IMovable)pan && !pan.IsMoving, 300));
		Assert.True(EngineLoop.StepUntil(() => body == null, 10));
		Assert.Null(Player.Me.ActiveMovable);
		Assert.Contains(chicken, pan.Parts);
	}

	[Fact]
	public void ALockedRecipeIsBoughtInTheCookbookOnceTheCookingPointsPayItsShippedCost()
	{
		CareerScene.Play();
		Recipe friedPotatoes = RecipesManager.Me.GetRecipeTemplate(950);
		Assert.Contains(friedPotatoes, RecipesManager.Me.lockedRecipes);
		BuyRecipeButton buy = CareerScene.Make<BuyRecipeButton>("Buy", ("recipe", friedPotatoes));
		PlayerStats.Me.AddCookingPoints(15);

		buy.Buy();
		Assert.Contains(friedPotatoes, RecipesManager.Me.lockedRecipes);

		PlayerStats.Me.AddCookingPoints(10);
		buy.Buy();
		Assert.Contains(friedPotatoes, RecipesManager.Me.knownRecipes);
		Assert.DoesNotContain(friedPotatoes, RecipesManager.Me.lockedRecipes);
		Assert.Equal(5, PlayerStats.Me.cookingPoints);
	}

	[Fact]
	public void AKnownRecipeIsUpgradedInTheCookbookAndItsRunningOrderBecomesTheUpgrade()
	{
		CareerScene.Play();
		Recipe chickenWithTomato = RecipesManager.Me.GetRecipeTemplate(1);
		RecipesManager.Me.StartRecipe(chickenWithTomato, -1, false);
		BuyRecipeButton upgrade = CareerScene.Make<BuyRecipeButton>("Upgrade", ("recipe", chickenWithTomato));
		PlayerStats.Me.AddCookingPoints(30);

		upgrade.Upgrade();

		Assert.Contains(chickenWithTomato, RecipesManager.Me.upgradedRecipes);
		Assert.Contains(952, RecipesManager.Me.knownRecipes.Select(r => r.ID));
		Assert.DoesNotContain(chickenWithTomato, RecipesManager.Me.knownRecipes);
		Assert.Equal(0, PlayerStats.Me.cookingPoints);
		Assert.Equal(new[] { 952 }, RecipesManager.Me.currentRecipes.Select(r => r.ID));
		Assert.Equal(55f, RecipesManager.Me.currentRecipes[0].Profit);
	}

	[Fact]
	public void TheDaysMenuPromotesThreeShippedProductsAndOtherOnesTheNextDay()
	{
		CareerScene.Play();
		RecipeMenu.MenuItemsManager menu = Game.CurrentClassicGameService.MenuService.MenuItemsManager;
		int minimum = Game.Configurations.MenuSelectionSettings.MinAvailablePromotedProducts;

		List<int> today = menu.DrawRandomPromotedProducts(minimum);
		List<int> tomorrow = menu.DrawRandomPromotedProducts(minimum);

		Assert.Equal(3, today.Distinct().Count());
		Assert.All(today.Concat(tomorrow), id => Assert.NotNull(ProductsManager.Me.GetProductGroup(id)));
		Assert.Empty(today.Intersect(tomorrow));
	}

	[Fact]
	public void ADayWhoseExperienceReachesTheNextLevelEarnsAPerkToChooseSkillPointsAndItsDecoration()
	{
		CareerScene.Play();
		PlayerStats stats = PlayerStats.Me;
		int skillPoints = SkillSystem.Me.SkillPoints;
		Assert.False(DecorationManager.Me.IsDecorationUnlocked(302));
		stats.AddExperience(1000, PlayerStats.ExperienceType.Dish_Stars);

		stats.NextDay();

		Assert.Equal(1, stats.expLevel);
		Assert.Equal(1, SkillSystem.Me.PerkPoints);
		Assert.Equal(skillPoints + SkillSystem.Me.SkillPointsRewardOnSkip, SkillSystem.Me.SkillPoints);
		Assert.True(DecorationManager.Me.IsDecorationUnlocked(302));
		Assert.False(DecorationManager.Me.IsDecorationUnlocked(303));
	}
}
