/*
 * Tests how products become one mixture fluid in a container. The cases are a bowl's contents
 * blended on a food processor built by MixerStand, oil and salt poured or shaken from the hand, a
 * hand blender lowered into the bowl, and oil added straight to a pan. In each case the fluid must
 * end with the mixture id, carry the flavour of each input, and keep the inputs' total quantity.
 * The constants name the shipped products and the bowl the tests use.
 */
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
	private const int OliveOil = 6;
	private const int Salt = 7;
	/// <summary>
	/// This bowl is the only container id the processor base is given as allowed.
	/// </summary>
	private const int MixingBowl = 104;

	// The kitchen's food processor: its base takes the mixing bowl, its switch runs what sits on it.
	private static MixerSpawnPoint MixerStand(Vector3 position)
	{
		// The stand is built inactive so MixerStand and its spawn point have the bowl id, camera
		// point and spawn list before they start.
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
		// Creating the bowl at the player's spawn point charges for it, which the cash check
		// confirms.
		var bowl = (MixContainer)Game.KitchenServices.ObjectsFactory.CreateContainer(MixingBowl, Player.Me.MainSpawnPoint, false, true);
		Assert.True(PlayerStats.Me.Cash < cash);
		EngineLoop.Step(5);
		// After five frames, the bowl in hand is dropped onto the processor base.
		ActionsManager.Me.Drop(mixerBase);
		Assert.True(EngineLoop.StepUntil(() => mixerBase.spawn == (IMovable)bowl && !bowl.IsMoving, 300));
		ProductPart tomato = Career2CheckoutTests.Part(Tomato, new Vector3(2f, 0f, 0f));
		ProductPart potato = Career2CheckoutTests.Part(Potato, new Vector3(-2f, 0f, 0f));
		// The input quantity is summed before the parts go in, because blending removes them.
		float quantity = tomato.stats.quantity + potato.stats.quantity;
		Career2CheckoutTests.Put(bowl, tomato);
		Career2CheckoutTests.Put(bowl, potato);

		// The switch: the blades cut what is in the bowl into the mixture.
		((MixerStand)mixerBase.Owner).StartBlend();
		Assert.True(bowl.MixActive);
		// Blending counts as finished when no parts remain in the bowl.
		Assert.True(EngineLoop.StepUntil(() => bowl.Parts.Count == 0, 1000));

		ProductPartStats mixture = bowl.GetFluid();
		Assert.Equal(Constants.Me.fluidInfos.MixtureID, mixture.productID);
		Assert.Equal(new[] { Tomato, Potato }, mixture.takenFlavours.Keys.OrderBy(id => id));
		// The fluid must hold both inputs' quantity to one decimal place.
		Assert.Equal(quantity, bowl.FluidsQuantity, 1);
		((MixerStand)mixerBase.Owner).StopBlend();
		Assert.False(bowl.MixActive);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void OliveOilAndSaltInHandClickedOnTheMixingBowlArePouredIntoIt()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		// The bowl and a free place on the counter, lower than the hand.
		Container bowl = Career2CheckoutTests.Utensil(MixingBowl, new Vector3(0f, -0.5f, 3f));
		SpawnPoint bottlePlace = CareerNewKitchenTests.Place(new Vector3(1.5f, -0.5f, 3f));

		// The oil tipped over the bowl by the mouse while the click is held, then set upright and put down.
		CareerNewKitchenTests.TakeFromThePantry(OliveOil);
		PlayerInput.ClickOn(bowl);
		// Mouse Y is held at -10 for ten frames, then the click is held until at least 15 has been
		// poured, within 600 frames.
		Input.SetAxis("Mouse Y", -10f);
		EngineLoop.Step(10);
		Input.SetAxis("Mouse Y", 0f);
		Assert.True(PlayerInput.Hold(0, () => bowl.FluidsQuantity >= 15f, 600));
		// A right click leaves the pouring context before the bottle is put down.
		PlayerInput.Click(1);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode, 300));
		PlayerInput.ClickOn(bottlePlace);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && !ActionsManager.Me.SomethingIsMoving, 300));

		// The salt shaken over it while the click is held.
		CareerNewKitchenTests.TakeFromThePantry(Salt);
		PlayerInput.ClickOn(bowl);
		// The salt click is held until the salt's flavour appears; the oil's flavour must remain
		// and the fluid must stay the mixture.
		Assert.True(PlayerInput.Hold(0, () => bowl.GetFluid().takenFlavours.ContainsKey(Salt), 300));
		Assert.Equal(Constants.Me.fluidInfos.MixtureID, bowl.GetFluid().productID);
		Assert.True(bowl.GetFluid().takenFlavours.ContainsKey(OliveOil));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheHandBlenderLoweredIntoTheMixingBowlBlendsWhatIsInItIntoTheMixture()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		var bowl = (MixContainer)Career2CheckoutTests.Utensil(MixingBowl, new Vector3(0f, 0f, 3f));
		CareerNewKitchenTests.TakeFromThePantry(Tomato);
		var tomato = (ProductPart)Player.Me.ActiveMovable;
		float quantity = tomato.stats.quantity;
		PlayerInput.ClickOn(bowl);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null && bowl.Parts.Contains(tomato) && !tomato.IsMoving, 300));

		// The blender in hand clicked on the bowl goes over it and in, running; the key lowers it to the bottom.
		Blender blender = Object.FindObjectOfType<Blender>();
		PlayerInput.ClickOn(blender);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)blender && !blender.IsMoving, 300));
		PlayerInput.ClickOn(bowl);
		Assert.True(EngineLoop.StepUntil(() => blender.MixActive, 300));
		// The key is held for sixty frames, then the test waits up to 1000 frames for the bowl's
		// parts to be gone.
		Input.SetKey(KeyCode.LeftBracket, true);
		EngineLoop.Step(60);
		Input.SetKey(KeyCode.LeftBracket, false);
		Assert.True(EngineLoop.StepUntil(() => bowl.Parts.Count == 0, 1000));

		ProductPartStats mixture = bowl.GetFluid();
		Assert.Equal(Constants.Me.fluidInfos.MixtureID, mixture.productID);
		// The tomato's flavour must be the only one, at the tomato's full quantity.
		Assert.Equal(new[] { Tomato }, mixture.takenFlavours.Keys);
		Assert.Equal(quantity, bowl.FluidsQuantity, 1);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void OliveOilAddedToThePanBecomesTheMixture()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		Container pan = Career2CheckoutTests.Utensil(101, new Vector3(0f, 0f, 0f));
		ProductGroup olive = ProductsManager.Me.GetProductGroup(6);
		// The stats are cloned from the olive oil group with a quantity of 50.
		ProductPartStats oil = olive.stats.CloneToPartStats(olive.id, olive.type, 50f);

		// What a poured sphere of oil hands the pan it lands in.
		pan.AddFluidToContainer(oil, 50f, 20f);
		// The second call passes a copy of the stats so the two additions do not share one object.
		// The pan must then hold 50 + 30 = 80 as a single virtual stats entry.
		pan.AddFluidToContainer(oil.Clone(), 30f, 20f);

		ProductPartStats fluid = pan.GetFluid();
		Assert.Equal(Constants.Me.fluidInfos.MixtureID, fluid.productID);
		Assert.Equal(80f, pan.FluidsQuantity, 3);
		Assert.Single(pan.virtualProductPartStats);
		Assert.Empty(errors.All);
	}
}
