/*
 * Moves the checkout tablet between its resting pose on the stand and a hand-held pose in front of
 * the player. Start records the resting pose. GoTo tweens position and rotation over 0.7 s,
 * switches the tablet GUI lock, and sets the stand's LockedAction until SwitchTime real seconds
 * have passed. Use toggles between the two poses and closes the door when the tablet is put down.
 */
using System.Collections;
using CS.GUI.ScreenUI;
using DG.Tweening;
using UnityEngine;

public class CheckoutStandTablet : MonoBehaviour
{
	public enum TabletPosition
	{
		Stand,
		Player,
		OnPhoto
	}

	public TabletGUI GUI;

	public GameObject UIlock;

	public float SwitchTime = 0.7f;

	public Vector3 StandPosition;

	public Vector3 StandRotation;

	public Transform TabletHandPoint;

	public Transform CameraZoomPoint;

	public bool NextClosingIsBlocked;

	private TabletPosition actualPosition;

	private static CheckoutStandTablet me;

	public TabletPosition ActualPosition => actualPosition;

	/// <summary>
	/// True when no tablet exists yet or when it rests on the stand.
	/// </summary>
	public static bool Idle
	{
		get
		{
			if (!(me == null))
			{
				return me.ActualPosition == TabletPosition.Stand;
			}
			return true;
		}
	}

	private void Start()
	{
		actualPosition = TabletPosition.Stand;
		StandPosition = base.transform.position;
		StandRotation = base.transform.rotation.eulerAngles;
		UIlock.SetActive(value: true);
		me = this;
	}

	public void Use()
	{
		if (ActualPosition == TabletPosition.Stand)
		{
			GoTo(TabletPosition.Player);
			return;
		}
		CheckoutStand.Me.Door.Close();
		GoTo(TabletPosition.Stand);
	}

	public void GoTo(TabletPosition target)
	{
		CheckoutStand.Me.LockedAction = true;
		if (target == TabletPosition.Stand && CheckoutStand.Me.PhotoMode.Active)
		{
			// Returning to the stand while photo mode is active also starts a one-second photo
			// deactivation, which calls GoTo again when done.
			CheckoutStand.Me.PhotoMode.Deactivate(0f, 1f, delegate
			{
				GoTo(target);
			});
		}
		Vector3 endPosition = Vector3.zero;
		Vector3 endRotation = Vector3.zero;
		switch (target)
		{
		case TabletPosition.Stand:
			endPosition = StandPosition;
			endRotation = StandRotation;
			GUI.Back();
			GUI.Unlock();
			UIlock.SetActive(value: true);
			break;
		case TabletPosition.Player:
			endPosition = TabletHandPoint.position;
			endRotation = TabletHandPoint.rotation.eulerAngles;
			GUI.LockOn();
			UIlock.SetActive(value: false);
			break;
		default:
			Debug.LogError("target is not define");
			break;
		}
		// The tween time is fixed at 0.7 s, while the lock lasts SwitchTime; the update type
		// follows the player's unscaled-time setting.
		base.gameObject.transform.DOMove(endPosition, 0.7f).SetUpdate(Player.Me.UseUnscaledDeltaTime);
		base.gameObject.transform.DORotate(endRotation, 0.7f).SetUpdate(Player.Me.UseUnscaledDeltaTime);
		actualPosition = target;
		StartCoroutine(BackToStartValues());
	}

	private IEnumerator BackToStartValues()
	{
		yield return new WaitForSecondsRealtime(SwitchTime);
		CheckoutStand.Me.LockedAction = false;
	}

	public void Exit()
	{
		GoTo(TabletPosition.Stand);
	}
}
