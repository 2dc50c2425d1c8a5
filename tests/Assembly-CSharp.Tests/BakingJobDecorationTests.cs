using System;
using BC.GamingPlatforms;
using Baking;
using Baking.Cream;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BakingJobDecorationTests : IDisposable
{
	public void Dispose()
	{
		GamingPlatformManager.Reset();
	}

	[Fact]
	public void ChocolateIcingAWhippedCreamRosetteAndACandleMakeTheSpongeAFancyTallChocolateCake()
	{
		BakingKitchen.Enter();
		Cake cake = BakingKitchen.BakedSponge();
		Assert.Equal("#simple", cake.GetCakeComplexity());
		float price = cake.GetCost();

		cake.DecorationComponent.TopCovering.SetCakeCovering(new CakeCoveringDefinitionInstance("chocolate_icing"));
		cake.DecorationComponent.SideCovering.SetCakeCovering(new CakeCoveringDefinitionInstance("chocolate_icing"));

		// What the pastry syringe does: a rosette of the shipped round cream, baked onto the cake.
		var syringe = new GameObject("Syringe").AddComponent<CreamComponentsController>();
		syringe.Initialize(new CreamDataDefinitionInstance(Game.Configurations.Baking.Common.BakingWhippedCreamsData.CreamDataDefinitionsCollection.Find(cream => cream.CreamType == CreamType.Round)));
		syringe.Execute<ShapeCreamComponent>(cake.transform.position, cake.DecorationComponent.DecorationItemsHolder);
		syringe.Bake(cake);

		var candle = new GameObject("Candle").AddComponent<DecorationItem>();
		candle.id = 2800;
		cake.DecorationComponent.Decorations.AddItem(candle);

		Assert.True(cake.DecorationComponent.HasAnyFrosting);
		Assert.True(cake.DecorationComponent.HasWhippedCream);
		Assert.True(cake.DecorationComponent.HasAdditionalObjects);
		Assert.Equal(new[] { "chocolate_icing", "chocolate_icing" }, cake.DecorationComponent.GetCoveringsNames());
		Assert.Contains("#chocolate", cake.GetAllHashtags().Keys);
		Assert.Contains("#tall", cake.GetAllHashtags().Keys);
		// Two iced sides (10 each), one cream rosette (1) and a decoration (5).
		Assert.Equal(26f, cake.DecorationComponent.CalculateInteractionPoints());
		Assert.Equal("#fancy", cake.GetCakeComplexity());
		Assert.Equal(price + 2 * 4f, cake.GetCost(), 2);
	}
}
