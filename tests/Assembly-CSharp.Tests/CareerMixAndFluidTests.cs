using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class CareerMixAndFluidTests
{
	private const int Tomato = 1;
	private const int Potato = 2;
	private const int MixingBowl = 104;

	// The kitchen's food processor: its base takes the mixing bowl, its switch runs what sits on it.
	private static MixerSpawnPoint MixerStand(Vector3 position)
	{
		var stand = new GameObject("Food processor");
		stand.SetActive(false);
		stand.transform.position = position;
		var mixerBase = new GameObject("Base");
		mixerBase.transform.SetParent(stand.transform, false);
		var point = mixerBase.AddComponent<MixerSpawnPoint>();
		CareerScene.Set(point, "allowedMixContainerIds", new List<int> { MixingBowl });
		var mixer = stand.AddComponent<MixerStand>();
		mixer.cameraPoint = new GameObject("Camera point").transform;
		mixer.spawnPoints = new List<SpawnPoint> { point };
		stand.SetActive(true);
		return point;
	}

	[Fact]
	public void TheShippedMixingBowlIsBoughtAndOnTheFoodProcessorBlendsWhatIsPutInItIntoOneMixture()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		MixerSpawnPoint mixerBase = MixerStand(new Vector3(3f, 0f, -3f));
		float cash = PlayerStats.Me.Cash;
		var bowl = (MixContainer)Game.KitchenServices.ObjectsFactory.CreateContainer(MixingBowl, Player.Me.MainSpawnPoint, false, true);
		Assert.True(PlayerStats.Me.Cash < cash);
		EngineLoop.Step(5);
		ActionsManager.Me.Drop(mixerBase);
		Assert.True(EngineLoop.StepUntil(() => mixerBase.spawn == (IMovable)bowl && !bowl.IsMoving, 300));
		ProductPart tomato = Career2CheckoutTests.Part(Tomato, new Vector3(2f, 0f, 0f));
		ProductPart potato = Career2CheckoutTests.Part(Potato, new Vector3(-2f, 0f, 0f));
		float quantity = tomato.stats.quantity + potato.stats.quantity;
		Career2CheckoutTests.Put(bowl, tomato);
		Career2CheckoutTests.Put(bowl, potato);

		// The switch: the blades cut what is in the bowl into the mixture.
		((MixerStand)mixerBase.Owner).StartBlend();
		Assert.True(bowl.MixActive);
		Assert.True(EngineLoop.StepUntil(() => bowl.Parts.Count == 0, 1000));

		ProductPartStats mixture = bowl.GetFluid();
		Assert.Equal(Constants.Me.fluidInfos.MixtureID, mixture.productID);
		Assert.Equal(new[] { Tomato, Potato }, mixture.takenFlavours.Keys.OrderBy(id => id));
		Assert.Equal(quantity, bowl.FluidsQuantity, 1);
		((MixerStand)mixerBase.Owner).StopBlend();
		Assert.False(bowl.MixActive);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void OliveOilAddedToThePanBecomesTheMixture()
	{
		using var errors = new LoggedErrors();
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
		Assert.Empty(errors.All);
	}
}
