using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class CareerMixAndFluidTests
{
	[Fact]
	public void TheShippedMixingBowlIsBoughtAndRunsAMixWithTwoProductsInside()
	{
		CareerScene.Play();
		PlayerStats stats = PlayerStats.Me;
		float cash = stats.Cash;
		var bowl = (MixContainer)Game.KitchenServices.ObjectsFactory.CreateContainer(104, new Vector3(0f, 0.06f, 0f), Vector3.one, Quaternion.identity, true);
		Assert.True(stats.Cash < cash);

		ProductPart tomato = Career2CheckoutTests.Part(1, new Vector3(2f, 0f, 0f));
		ProductPart potato = Career2CheckoutTests.Part(2, new Vector3(-2f, 0f, 0f));
		Career2CheckoutTests.Put(bowl, tomato);
		Career2CheckoutTests.Put(bowl, potato);

		bowl.StartMix();
		EngineLoop.Step(10);
		Assert.True(bowl.MixActive);
		Assert.True(bowl.mixerCap.activeSelf);
		bowl.EndMix();
		EngineLoop.Step(2);
		Assert.False(bowl.MixActive);
	}

	[Fact]
	public void OliveOilAddedToThePanBecomesTheMixture()
	{
		CareerScene.Play();
		Container pan = Career2CheckoutTests.Utensil(101, new Vector3(0f, 0f, 0f));
		ProductGroup olive = ProductsManager.Me.GetProductGroup(6);
		ProductPartStats oil = olive.stats.CloneToPartStats(olive.id, olive.type, 50f);

		// What a poured sphere of oil hands the pan it lands in.
		pan.AddFluidToContainer(oil, 50f, 20f);
		pan.AddFluidToContainer(oil.Clone(), 30f, 20f);

		ProductPartStats fluid = pan.GetFluid();
		Assert.Equal(Constants.Me.fluidInfos.MixtureID, fluid.productID);
		Assert.Equal(80f, pan.FluidsQuantity, 3);
		Assert.Single(pan.virtualProductPartStats);
	}
}
