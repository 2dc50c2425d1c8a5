/*
 * Checkout spawn point that accepts only containers as plates. A left click with a held plate puts
 * it in the first free child slot, registers it with CheckoutStand and starts the launch. Plate
 * records are removed through UnregisterPlateFromSpawnPoint, because the ordinary
 * UnregisterMovable override leaves them in place.
 */
using System.Linq;
using LanleTix;

public class CheckoutSpawnPoint : SpawnPoint, ICheckoutStandCursorProvider
{
	public bool CanUseCheckout = true;

	/// <summary>
	/// A launch is possible only with an empty point, an enabled owner, a held container and
	/// checkout allowed.
	/// </summary>
	public bool CanBeginLaunch => spawn == null && !OwnerDisabled && Player.Me.ActiveContainer != null && CanUseCheckout;

	protected override bool CheckMove(IMovable movable)
	{
		if (!(movable is Container))
		{
			return false;
		}
		return true;
	}

	public void UnregisterPlateFromSpawnPoint(IMovable what)
	{
		if (what is Container)
		{
			(from p in spawnPoints
				where p.spawn == what
				select p).ToList().ForEach(delegate(SpawnPoint d)
			{
				d.UnregisterMovable(what);
			});
		}
	}

	/// <summary>
	/// Returns the movable unchanged and touches no slot.
	/// </summary>
	public override IMovable UnregisterMovable(IMovable what, bool stayInHand = false)
	{
		return what;
	}

	/// <summary>
	/// Clears slot references without calling UnregisterMovable on them.
	/// </summary>
	public void ClearSpawnPoints()
	{
		for (int i = 0; i < spawnPoints.Count; i++)
		{
			if (spawnPoints[i].spawn != null)
			{
				spawnPoints[i].spawn = null;
			}
		}
	}

	public override void OnLeftClick()
	{
		if (Singleton<ActionsManager>.Me.StandardActionsAreLocked || !CanUseCheckout || !CheckDestination(Player.Me.ActiveMovable, this))
		{
			return;
		}
		for (int i = 0; i < spawnPoints.Count; i++)
		{
			if (spawnPoints[i].spawn == null)
			{
				TemporalSingleton<DishesSetMenager>.Me.ActualPlate = Player.Me.ActiveContainer;
				CheckoutStand.Me.AddNewPlate(Player.Me.ActiveContainer);
				// Last() is the plate that AddNewPlate just appended.
				CheckoutStand.Me.BeginLaunch(CheckoutStand.Me.platesReadyToBringOut.Last());
				Singleton<ActionsManager>.Me.Drop(spawnPoints[i], null, false);
				// In Leaderboards and Superhot modes the run timer stops when the plate is placed.
				if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Leaderboards) || Singleton<GameManager>.Me.GameState.HasFlag(GameState.SuperhotMode))
				{
					LeaderboardsManager.Me.StopTimer();
				}
				break;
			}
		}
	}
}
