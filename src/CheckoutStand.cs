/*
 * Controls the checkout stand, where a finished plate is sent out and scored. A plate dropped on
 * the spawn point is added with AddNewPlate and launched through BeginLaunch, which hands the
 * inherited Lock either the leaderboard transport or EndLaunch; EndLaunch activates input and
 * raises the tablet. BringOutOrder ends the recipe and closes the door, and showFinal then opens
 * the mode's result window before destroying the given-out plates. ExitCheckout backs out one
 * layer per call, while LockedAction, set during tablet and camera moves, blocks right-click
 * exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CS.GUI;
using CS.GUI.Popups;
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;

public class CheckoutStand : WorkStand, IInputLocking
{
	[Header("CheckoutStand")]
	public List<Container> platesReadyToBringOut = new List<Container>();

	/// <summary>
	/// Plates already scored and waiting for showFinal to destroy them.
	/// </summary>
	private List<Container> platesThatWereGivenOut = new List<Container>();

	public Container currentContainer;

	public bool isActive;

	public bool LockedAction;

	/// <summary>
	/// True when the stand was entered by launching a plate; in that case EndLaunch raises the
	/// tablet and ExitCheckout hands the plate back to the player.
	/// </summary>
	private bool openViaFinalDishTrigger;

	public bool DuringCheckout;

	[Header("Environment")]
	public CheckoutDumpwaiterDoor Door;

	public CheckoutTranporter Transporter;

	public CheckoutStandTablet Tablet;

	public CheckoutPhotoMode PhotoMode;

	public CheckoutSpawnPoint SpawnPoint;

	[SerializeField]
	private GUIPhotoModeTwitter PhotoModeTwitter;

	private static CheckoutStand me;

	private Vector3 camPointAwakePosition;

	private Quaternion camPointAwakeRotation;

	private List<ProductPart> UndesirableProductParts = new List<ProductPart>();

	public static CheckoutStand Me => me;

	public static event Action<Recipes.RecipeScoreData> OnBringOutOrder;

	public static event Action OnEmptyPlate;

	public override void Awake()
	{
		base.Awake();
		// Original camera point pose, restored on launch, on exit and after photo mode.
		camPointAwakePosition = cameraPoint.localPosition;
		camPointAwakeRotation = cameraPoint.localRotation;
		me = this;
	}

	internal void AddNewPlate(Container activeContainer)
	{
		currentContainer = activeContainer;
		platesReadyToBringOut.Add(activeContainer);
	}

	public void BeginLaunch()
	{
		// Leaderboards and Superhot modes skip the tablet and send the current plate out through
		// LeaderboardsCheckout.
		if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Leaderboards) || Singleton<GameManager>.Me.GameState.HasFlag(GameState.SuperhotMode))
		{
			Lock(LeaderboardsCheckout, 0.7f);
		}
		else
		{
			Lock(EndLaunch);
		}
	}

	public void BeginLaunch(Container c)
	{
		// A null plate does nothing.
		if (!(c == null))
		{
			// The hand spawn point stops following until the exit turns following back on.
			Player.Me.HandSpawnPoint.shouldFollow = false;
			openViaFinalDishTrigger = true;
			cameraPoint.localPosition = camPointAwakePosition;
			cameraPoint.localRotation = camPointAwakeRotation;
			Transporter.SetAllPartsAsKinematic(c);
			BeginLaunch();
		}
	}

	public void BringOutOrder(Recipe selected, Container c)
	{
		// An empty plate still goes through normal scoring, except in PelneLor mode, where it
		// ends the recipe and is destroyed at once.
		if (c.movables.Count == 0)
		{
			if (CheckoutStand.OnEmptyPlate != null)
			{
				CheckoutStand.OnEmptyPlate();
			}
			if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.PelneLor))
			{
				TemporalSingleton<RecipesManager>.Me.EndRecipe(selected, false, c, -1, true, true);
				Door.Close();
				UnityEngine.Object.Destroy(c.gameObject);
				SpawnPoint.UnregisterPlateFromSpawnPoint(c);
				DuringCheckout = false;
				return;
			}
		}
		// Recorded here so that showFinal destroys this plate once the result window is open.
		platesThatWereGivenOut.Add(c);
		MasterAudio.PlaySound3DAtTransformAndForget("ElevatorWork", base.transform);
		Recipes.RecipeScoreData rh = TemporalSingleton<RecipesManager>.Me.EndRecipe(selected, false, c, -1);
		Door.Close();
		StartCoroutine(showFinal(rh, selected));
		if (CheckoutStand.OnBringOutOrder != null)
		{
			CheckoutStand.OnBringOutOrder(rh);
		}
	}

	public void EndLaunch()
	{
		isActive = true;
		if (openViaFinalDishTrigger)
		{
			Tablet.Use();
		}
	}

	private void LeaderboardsCheckout()
	{
		Door.Open();
		// Uses the container set by AddNewPlate and always the first transport path.
		Transporter.StartTransport(LeaderboardsManager.Me.CurrentRecipe, currentContainer, Transporter.paths[0]);
	}

	public void ExitCheckoutOnEndOrder()
	{
		openViaFinalDishTrigger = false;
		ExitCheckout();
	}

	public void ExitCheckout(bool destroyContainer = false)
	{
		// Each call undoes only one layer and returns; the stand itself closes only from the
		// tablet main menu, with no analyzer window or popup open.
		if (GUIKitchen.Me.dishAnalyzerWindow.IsActive || PhotoModeTwitter.AnyPopupIsActive())
		{
			return;
		}
		if (PhotoMode.Active)
		{
			StartCoroutine(ClosePhotoMode());
			return;
		}
		if (Tablet.GUI.CurrentMode != CS.GUI.ScreenUI.TabletGUI.Mode.MainMenu)
		{
			Tablet.GUI.Back();
			return;
		}
		Tablet.Exit();
		isActive = false;
		// Both branches pass a final step to Player.Me.Lock; the destroy variant also closes the
		// final window.
		if (destroyContainer)
		{
			Player.Me.Lock(FinalExitWithContainerDestroy);
		}
		else
		{
			Player.Me.Lock(FinalExit);
		}
		if (openViaFinalDishTrigger)
		{
			if (currentContainer != null)
			{
				// The plate is picked back up, with hand following passed as the Pick callback.
				Singleton<ActionsManager>.Me.Pick(currentContainer, SetPlayerHandSpawnPointFollowSettings);
			}
			else
			{
				SetPlayerHandSpawnPointFollowSettings();
			}
			openViaFinalDishTrigger = false;
		}
		else
		{
			Player.Me.HandSpawnPoint.shouldFollow = true;
		}
		cameraPoint.localPosition = camPointAwakePosition;
		cameraPoint.localRotation = camPointAwakeRotation;
	}

	private void SetPlayerHandSpawnPointFollowSettings()
	{
		Player.Me.HandSpawnPoint.ResetFollowObjectTransform();
		// Following resumes one frame after the reset.
		Game.Coroutines.StartWaitForNextFrame(delegate
		{
			Player.Me.HandSpawnPoint.shouldFollow = true;
		});
	}

	public override void Update()
	{
		if (isActive)
		{
			InputControl();
		}
	}

	private void InputControl()
	{
		// Right click exits unless a transition holds LockedAction or the final window is open.
		if (!LockedAction && !GUIKitchen.Me.finalWindow.IsActive && Game.Input.RightClick.GetButtonDown(true, "tut_back"))
		{
			ExitCheckout();
		}
	}

	public IEnumerator OpenPhotoMode()
	{
		LockedAction = true;
		PhotoMode.ResetPivot();
		// Moves 18% of the remaining distance each frame until within 0.1; from 1 unit away this
		// takes 12 frames (0.82^12 ≈ 0.09), so the speed depends on frame rate.
		while (Vector3.Magnitude(CameraPoint.position - Tablet.CameraZoomPoint.position) > 0.1f)
		{
			CameraPoint.position = Vector3.Lerp(CameraPoint.position, Tablet.CameraZoomPoint.position, 0.18f);
			CameraPoint.rotation = Quaternion.Slerp(CameraPoint.rotation, Tablet.CameraZoomPoint.rotation, 0.18f);
			yield return null;
		}
		CameraPoint.position = Tablet.CameraZoomPoint.position;
		CameraPoint.rotation = Tablet.CameraZoomPoint.rotation;
		// Points the photo camera at the last occupied plate slot, or at the first slot when none
		// is occupied.
		PhotoMode.Activate(0f, 0.3f, SpawnPoint.spawnPoints.FindLastIndex((SpawnPoint p) => p.spawn != null));
		Tablet.gameObject.SetActive(value: false);
		// Matches the 0.3 s fade before the stand camera point is disabled.
		yield return new WaitForSecondsRealtime(0.3f);
		CameraPoint.gameObject.SetActive(value: false);
		LockedAction = false;
	}

	public IEnumerator ClosePhotoMode()
	{
		LockedAction = true;
		CameraPoint.gameObject.SetActive(value: true);
		PhotoMode.Deactivate(0f, 0.3f);
		yield return new WaitForSecondsRealtime(0.3f);
		Tablet.gameObject.SetActive(value: true);
		StartCoroutine(PresentationUtils.ActionAfterSeconds(delegate
		{
			Tablet.GUI.Back();
		}, 0.2f * Time.timeScale));
		// Eases back by 12% per frame toward the stored local pose until within 0.03, then snaps
		// to it and returns the tablet to the player.
		while (Vector3.Magnitude(CameraPoint.localPosition - camPointAwakePosition) > 0.03f)
		{
			CameraPoint.localPosition = Vector3.Lerp(CameraPoint.localPosition, camPointAwakePosition, 0.12f);
			CameraPoint.localRotation = Quaternion.Slerp(CameraPoint.localRotation, camPointAwakeRotation, 0.12f);
			yield return null;
		}
		CameraPoint.localPosition = camPointAwakePosition;
		CameraPoint.localRotation = camPointAwakeRotation;
		Tablet.GoTo(CheckoutStandTablet.TabletPosition.Player);
		LockedAction = false;
	}

	private void FinalExit()
	{
		// Cursor and clicks come back only once the tablet has left the player position; otherwise
		// an error is logged.
		if (Tablet.ActualPosition == CheckoutStandTablet.TabletPosition.Player)
		{
			Debug.LogError("Tablet is not at default state");
		}
		else
		{
			Game.KitchenServices.KitchenInput.SetCursor(true, false);
			Game.KitchenServices.KitchenInput.EnableClick();
		}
	}

	private void FinalExitWithContainerDestroy()
	{
		if (Tablet.ActualPosition == CheckoutStandTablet.TabletPosition.Player)
		{
			Debug.LogError("Tablet is not at default state");
			return;
		}
		Game.KitchenServices.KitchenInput.SetCursor(true, false);
		Game.KitchenServices.KitchenInput.EnableClick();
		GUIKitchen.Me.finalWindow.CloseWindow();
	}

	public void DestroyContainerWithParts(Container c)
	{
		// Destroys every nested movable, then the tracked loose parts, then the container's whole
		// parent chain, and finally clears the action and spawn point references to it.
		foreach (IMovable movable in c.MovablesRecursive)
		{
			UnityEngine.Object.Destroy(movable.gameObject);
		}
		c.movables.Clear();
		foreach (ProductPart undesirableProductPart in UndesirableProductParts)
		{
			if (undesirableProductPart != null)
			{
				UnityEngine.Object.Destroy(undesirableProductPart.gameObject);
			}
		}
		UndesirableProductParts.Clear();
		DestroyMainContainterObject(c);
		Singleton<ActionsManager>.Me.ClearCurrentMovables();
		SpawnPoint.UnregisterPlateFromSpawnPoint(c);
	}

	public static void DestroyMainContainterObject(Container c)
	{
		List<GameObject> list = new List<GameObject>();
		// Walks from the container up to the scene root collecting every ancestor, so the whole
		// hierarchy above the plate is destroyed, not only the plate.
		for (GameObject gameObject = c.gameObject; gameObject != null; gameObject = gameObject.transform.parent?.gameObject)
		{
			list.Add(gameObject);
		}
		foreach (GameObject item in list)
		{
			UnityEngine.Object.Destroy(item);
		}
	}

	private IEnumerator emptyFinal()
	{
		yield return new WaitForEndOfFrame();
		while (!Game.KitchenServices.Stands.SimTick)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
		foreach (Container container in platesThatWereGivenOut)
		{
			DestroyContainerWithParts(container);
		}
		platesThatWereGivenOut.Clear();
	}

	private IEnumerator showFinal(Recipes.RecipeScoreData rh, Recipe r)
	{
		// Waits for one frame end, then until the stands' SimTick flag is set, then one more frame
		// end, before acting.
		yield return new WaitForEndOfFrame();
		while (!Game.KitchenServices.Stands.SimTick)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
		// PelneLor takes priority over Leaderboards and Superhot; any other state uses the kitchen
		// final window.
		if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.PelneLor))
		{
			PelneLorUI.Me.CheckoutWindow.OpenWindow(rh, r);
		}
		else if (Singleton<GameManager>.Me.GameState.HasFlag(GameState.Leaderboards) || Singleton<GameManager>.Me.GameState.HasFlag(GameState.SuperhotMode))
		{
			LeaderboardsManager.Me.ShowScore(rh, r);
		}
		else
		{
			GUIKitchen.Me.finalWindow.OpenWindow(rh, r);
		}
		foreach (Container container in platesThatWereGivenOut)
		{
			DestroyContainerWithParts(container);
		}
		platesThatWereGivenOut.Clear();
	}

	[ContextMenu("ShowListActiveWindows")]
	private void ShowListActiveWindows()
	{
		foreach (GUIGenericWindow activeWindow in GUIGenericWindow.activeWindows)
		{
			Debug.Log(activeWindow.gameObject);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		// Objects inside the trigger have temperature reduction turned off, and it is turned back
		// on when they leave.
		TrySetTemperatureReduction(other.gameObject, value: false);
	}

	private void OnTriggerExit(Collider other)
	{
		TrySetTemperatureReduction(other.gameObject, value: true);
		// A leaving product part is also dropped from the undesirable list, so
		// DestroyContainerWithParts no longer removes it.
		ProductPart productPart = MovableBackup.TryGetComponent<ProductPart>(other.gameObject, true);
		if (productPart != null && UndesirableProductParts.Contains(productPart))
		{
			UndesirableProductParts.Remove(productPart);
		}
	}

	private void TrySetTemperatureReduction(GameObject movableObject, bool value)
	{
		// Objects without MovablePhysics are ignored.
		MovablePhysics physics = movableObject.GetComponent<MovablePhysics>();
		if (physics != null)
		{
			physics.temperatureReduction = value;
		}
	}
}
