using UnityEngine;

/// <summary>
/// The spawn point the kitchen phone rests on.
/// </summary>
public class PhoneBase : SpawnPoint
{
	public override void Awake()
	{
		base.Awake();
		Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
	}

	protected virtual void OnDestroy()
	{
		Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
	}

	/// <summary>
	/// Repair mode, on while the phone is in hand, keeps spawn points from taking clicks; the phone
	/// is still put back here.
	/// </summary>
	public override void OnLeftClick()
	{
		if (Player.Me.ActiveMovable is Phone)
		{
			DetermineWhatToDoWithMovable(Player.Me.ActiveMovable, null);
			return;
		}
		base.OnLeftClick();
	}

	/// <summary>
	/// Puts the phone back on this base at once, with no move animation. A phone in the player's
	/// hand is taken only when takeFromHand is set.
	/// </summary>
	public void MovePhoneToBaseInstantly(bool takeFromHand)
	{
		IMovable phone = FindPhone();
		if (phone == null || spawn == phone)
		{
			return;
		}
		if (!takeFromHand && Player.Me != null && Player.Me.ActiveMovable == phone)
		{
			return;
		}
		if (phone.OwnerSpawnPoint != null)
		{
			phone.OwnerSpawnPoint.UnregisterMovable(phone);
		}
		phone.gameObject.transform.position = GetMoveEndPosition(phone);
		phone.gameObject.transform.rotation = GetMoveEndRotation(phone);
		RegisterMovable(phone, false, false, false);
	}

	private IMovable FindPhone()
	{
		if (Player.Me != null && Player.Me.ActiveMovable is Phone)
		{
			return Player.Me.ActiveMovable;
		}
		Phone phone = Game.KitchenServices?.ObjectContainer?.GetObject<Phone>();
		return phone != null ? phone.GetComponent<IMovable>() : null;
	}
}
