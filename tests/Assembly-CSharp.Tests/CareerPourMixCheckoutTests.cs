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

	// On the counter before the player, lower than the hand.
	private static Vector3 Before(InfiniteProduct bottle)
	{
		return bottle.transform.position + new Vector3(0.3f, -0.5f, 0.4f);
	}

	[Fact]
	public void TheOliveOilBottleInHandClickedOnAPanIsTippedOverItByTheMouseAndPoursAtItsShippedRateShownByThePouringMonitor()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		InfiniteProduct oil = Bottle(OliveOil);
		Container pan = Career2CheckoutTests.Utensil(FryingPan, Before(oil));
		float stock = oil.stats.quantity;

		// Clicked with the bottle in hand, the pan takes the bottle over it, tipped past level: it starts pouring.
		ShelterKitchen.Click(pan);
		Assert.True(EngineLoop.StepUntil(() => pan.FluidsQuantity > 0f, 300));
		Assert.Equal(Constants.Me.fluidInfos.MixtureID, pan.GetFluid().productID);
		IPouringWindow window = GUIKitchen.Me.pouring.ActiveWindow;
		Assert.Same(pan, window.TargetContainer);
		Assert.True(window.Visible);

		// Holding the click, the player draws the mouse back: the bottle tips to its steepest, where a drop holds the
		// most (15 g), and a drop leaves the spout every 0.1 s, the oil's shipped transmission rate: ten in a second.
		Input.SetMouseButton(0, true);
		Input.SetAxis("Mouse Y", -10f);
		EngineLoop.Step(10);
		Input.SetAxis("Mouse Y", 0f);
		float left = oil.stats.quantity;
		EngineLoop.Step(60);
		Assert.InRange(left - oil.stats.quantity, 9 * 15f, 11 * 15f);

		// The right click sets the bottle upright again: it stops, and what left it lands in the pan.
		Input.SetMouseButton(0, false);
		Input.SetMouseButton(1, true);
		EngineLoop.Step();
		Input.SetMouseButton(1, false);
		Assert.True(EngineLoop.StepUntil(() => !ContextStrategyController.Me.IsCurrentContextMode && !oil.AddingStart, 120));
		Assert.True(EngineLoop.StepUntil(() => Mathf.Abs(stock - oil.stats.quantity - pan.FluidsQuantity) < 0.001f, 120));
		Assert.Empty(errors.All);
	}

	// Clicked with the salt in hand, the part takes the shaker over it, turned over; the held click shakes it until the
	// grams of salt are on it.
	internal static void Shake(ProductPart part, float grams)
	{
		PlayerInput.ClickOn(part);
		Assert.True(PlayerInput.Hold(0, () => part.virtualProductPartStats.Any(s => s.productID == Salt && s.quantity >= grams), 1800));
	}

	[Fact]
	public void TheSaltInHandClickedOnAProductIsShakenOverItWhileTheClickIsHeldAndThePouringMonitorShowsTheProduct()
	{
		using var errors = new LoggedErrors();
		CareerScene.Play();
		InfiniteSpiceProduct salt = (InfiniteSpiceProduct)Bottle(Salt);
		ProductPart tomato = Career2CheckoutTests.Part(Tomato, Before(salt));

		Shake(tomato, 0f);

		Assert.True(tomato.virtualProductPartStats.First(s => s.productID == Salt).quantity > 0f);
		IPouringWindow window = GUIKitchen.Me.pouring.ActiveWindow;
		Assert.Same(tomato, window.Target);
		Assert.Null(window.TargetContainer);
		Assert.Empty(errors.All);
	}
}
