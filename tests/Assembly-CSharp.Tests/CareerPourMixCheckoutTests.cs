using System.Linq;
using CS.GUI;
using UnityEngine;
using WI;
using Xunit;

[Collection("Engine")]
public class CareerPourMixCheckoutTests
{
	private const int Tomato = 1;
	private const int OliveOil = 6;
	private const int Salt = 7;
	private const int FryingPan = 101;

	// A bottle bought from the pantry into the hand, the player standing away from the pantry's shelf.
	private static InfiniteProduct Bottle(int id)
	{
		Player.Me.transform.position = new Vector3(3f, 1f, 3f);
		var bottle = (InfiniteProduct)ProductsManager.Me.CreateProduct(id, Player.Me.MainSpawnPoint, true);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)bottle && !bottle.IsMoving, 300));
		return bottle;
	}

	private static Vector3 Below(InfiniteProduct bottle)
	{
		return bottle.transform.position - new Vector3(0f, 0.5f, 0f);
	}

	[Fact]
	public void TheOliveOilBottleTurnedOverAPanPoursDropsIntoItAtItsShippedRateAndThePouringMonitorShowsThem()
	{
		CareerScene.Play();
		using var errors = new LoggedErrors();
		InfiniteProduct oil = Bottle(OliveOil);
		Container pan = Career2CheckoutTests.Utensil(FryingPan, Below(oil));
		float stock = oil.stats.quantity;

		// Turned over in the hand, its spout below it: the bottle starts pouring by itself.
		oil.transform.rotation = Quaternion.Euler(180f, 0f, 0f);
		Assert.True(EngineLoop.StepUntil(() => pan.FluidsQuantity > 0f, 300));

		Assert.True(oil.AddingStart);
		Assert.Equal(Constants.Me.fluidInfos.MixtureID, pan.GetFluid().productID);
		IPouringWindow window = GUIKitchen.Me.pouring.ActiveWindow;
		Assert.Same(pan, window.TargetContainer);
		Assert.True(window.Visible);
		// A drop leaves the spout every 0.1 s, the oil's shipped transmission rate, and a bottle turned
		// fully over puts the most in a drop (15 g): ten drops in a second.
		float left = oil.stats.quantity;
		EngineLoop.Step(60);
		Assert.InRange(left - oil.stats.quantity, 9 * 15f, 11 * 15f);

		// Set upright again, it stops, and what left the bottle lands in the pan.
		oil.transform.rotation = Quaternion.identity;
		EngineLoop.Step(2);
		Assert.False(oil.AddingStart);
		Assert.True(EngineLoop.StepUntil(() => Mathf.Abs(stock - oil.stats.quantity - pan.FluidsQuantity) < 0.001f, 120));
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheSaltShakenOverAProductSeasonsItAndThePouringMonitorShowsTheProduct()
	{
		CareerScene.Play();
		InfiniteSpiceProduct salt = (InfiniteSpiceProduct)Bottle(Salt);
		ProductPart tomato = Career2CheckoutTests.Part(Tomato, Below(salt));
		salt.transform.rotation = Quaternion.Euler(180f, 0f, 0f);

		// A shake, as the tilt strategy's click makes it.
		salt.StartAddAmount(salt.quantityPerSphere);
		Assert.True(EngineLoop.StepUntil(() => tomato.virtualProductPartStats.Any(s => s.productID == Salt), 300));

		Assert.True(tomato.virtualProductPartStats.First(s => s.productID == Salt).quantity > 0f);
		IPouringWindow window = GUIKitchen.Me.pouring.ActiveWindow;
		Assert.Same(tomato, window.Target);
		Assert.Null(window.TargetContainer);
	}
}
