/*
 * Tests of the rifle in the shelter kitchen: loading from held ammo, firing by mouse, reloading
 * when the magazine is empty, throwing mid-shot, zoom state after a throw, and ammo counts across
 * a save. Most tests start the kitchen, build a rifle on its holder, give it held ammo, pick it
 * up, wait for the load, then drive input frame by frame through the engine loop. Every test ends
 * by checking that no errors were logged, and Dispose resets the gaming platform after each test.
 */
using System.Collections.Generic;
using System.Linq;
using Shelter;
using Shelter.Mutants;
using UnityEngine;
using Xunit;
using Input = UnityEngine.Input;

/// <summary>
/// Sharing the "Engine" collection keeps xUnit from running these tests in parallel with the other
/// engine tests, which use the same singletons such as Player.Me.
/// </summary>
[Collection("Engine")]
public class ShelterJobWeaponTests : System.IDisposable
{
	// The DLC that the test owned is given back, so later tests start from a fresh platform.
	public void Dispose() => BC.GamingPlatforms.GamingPlatformManager.Reset();

	[Fact]
	public void TheRifleTakenFromItsHolderReloadsAndItsShotKillsTheRatItIsAimedAtAndItsMeatIsCollected()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		MutantSpawnPoint point = Object.FindObjectsOfType<MutantSpawnPoint>().First(p => !p.forFlyingMutants);
		// The meat count before the shot is the baseline; the test expects exactly one more piece
		// after the rat dies.
		shelter.LimitedProductManager.TryGetProductCount(4004, out int meat);
		Rifle rifle = RifleOnItsHolder();
		// Three held rounds are fewer than the five the magazine fills to in the other tests, so
		// the load stops at 3.
		shelter.WeaponManager.AddHeldAmmo(WeaponManager.WeaponType.Rifle, 3);
		Mutant rat = ShelterMutantSpawnersManager.Me.SpawnMutant(point, MutantType.MutatedRat);
		// One frame lets the spawned rat settle before the camera is turned toward it.
		EngineLoop.Step();

		Assert.True(ActionsManager.Me.Pick(rifle));
		Assert.True(EngineLoop.StepUntil(() => rifle.LoadedAmmo == 3, Program.MaxFrames));
		// Aimed as the mouse look turns the camera, then one click of the fire button.
		FpsCamera.Me.transform.LookAt(rat.transform.position);
		// The button is down for one frame and up the next, so this is a single shot (3 loaded
		// becomes 2).
		Input.SetMouseButton(0, true);
		EngineLoop.Step();
		Input.SetMouseButton(0, false);
		EngineLoop.Step();

		Assert.Equal(2, rifle.LoadedAmmo);
		Assert.False(rat.IsAlive);
		Assert.True(shelter.LimitedProductManager.TryGetProductCount(4004, out int collected));
		Assert.Equal(meat + 1, collected);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheRifleReloadsWhenTheClickFindsItsMagazineEmptyAndTheNextClickFires()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		Rifle rifle = RifleOnItsHolder();
		shelter.WeaponManager.AddHeldAmmo(WeaponManager.WeaponType.Rifle, 10);
		PlayerInput.ClickOn(rifle);
		Assert.True(EngineLoop.StepUntil(() => rifle.LoadedAmmo == 5, Program.MaxFrames));

		// Five shots, each clicked once the last is over, then the click on the empty magazine.
		for (int i = 0; i < 6; i++)
		{
			PlayerInput.Click();
			// Waiting for Free makes each click land only when the rifle can take the next one.
			Assert.True(EngineLoop.StepUntil(() => rifle.CurrentState == Rifle.State.Free, 600));
		}
		// Five shots empty the magazine. The sixth click reloads it from the 5 rounds left of the
		// 10 held, so it reads 5 again.
		Assert.Equal(5, rifle.LoadedAmmo);
		PlayerInput.Click();

		Assert.Equal(4, rifle.LoadedAmmo);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheRifleThrownDuringAShotsCooldownFiresAgainWhenPickedUp()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		Rifle rifle = RifleOnItsHolder();
		shelter.WeaponManager.AddHeldAmmo(WeaponManager.WeaponType.Rifle, 10);
		PlayerInput.ClickOn(rifle);
		Assert.True(EngineLoop.StepUntil(() => rifle.LoadedAmmo == 5, Program.MaxFrames));
		// This shot takes the magazine from 5 to 4. The throw below comes while that shot is still
		// going.
		PlayerInput.Click();
		// Thrown with a tap of the throw key while the shot's cooldown still runs, then taken again.
		Input.SetKey(KeyCode.G, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.G, false);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null, 60));
		Assert.True(ActionsManager.Me.Pick(rifle));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)rifle && rifle.CurrentState == Rifle.State.Free, Program.MaxFrames));
		PlayerInput.Click();

		// The pick-up did not reload or reset the rifle: 4 loaded, one more shot, 3.
		Assert.Equal(3, rifle.LoadedAmmo);
		Assert.Empty(errors.All);
	}

	[Fact]
	public void TheRifleThrownAfterTheZoomIsLetGoDuringAZoomedShotDoesNotZoomOutAfterItsNextPlainShot()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		Rifle rifle = RifleOnItsHolder();
		shelter.WeaponManager.AddHeldAmmo(WeaponManager.WeaponType.Rifle, 10);
		PlayerInput.ClickOn(rifle);
		Assert.True(EngineLoop.StepUntil(() => rifle.LoadedAmmo == 5, Program.MaxFrames));
		// Zoomed in with the right button held, a shot, the zoom let go for some frames of the shot, then a throw.
		Input.SetMouseButton(1, true);
		// The shot must be fired only once the zoom is on, or it would be a plain shot.
		Assert.True(EngineLoop.StepUntil(() => rifle.CurrentState == Rifle.State.Zooming, 120));
		PlayerInput.Click();
		Input.SetMouseButton(1, false);
		EngineLoop.Step(5);
		Input.SetKey(KeyCode.G, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.G, false);
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == null, 60));
		Assert.True(ActionsManager.Me.Pick(rifle));
		Assert.True(EngineLoop.StepUntil(() => Player.Me.ActiveMovable == (IMovable)rifle && rifle.CurrentState == Rifle.State.Free, Program.MaxFrames));
		var states = new List<Rifle.State>();
		// States are recorded only after the rifle is picked up again, so earlier zoom changes are
		// not counted.
		rifle.StateChanged += states.Add;
		PlayerInput.Click();
		EngineLoop.Step(120);

		// A plain shot should only shoot and return to Free, with no zoom state left over from
		// before the throw.
		Assert.Equal(new[] { Rifle.State.Shooting, Rifle.State.Free }, states);
		Assert.Empty(errors.All);
	}

	/// <summary>The rifle as the kitchen scene holds it: its parts, upgrades and animator, on its holder.</summary>
	internal static Rifle RifleOnItsHolder()
	{
		// The Clickable layer is what lets the player's click find the rifle.
		var root = new GameObject("Rifle") { layer = LayerMask.NameToLayer("Clickable") };
		// Components added while the object is inactive do not wake until the object is activated
		// again. This lets every field be wired before the rifle and its parts start.
		root.SetActive(false);
		root.AddComponent<Rigidbody>();
		var body = root.AddComponent<BoxCollider>();
		root.AddComponent<MovableRiflePhysics>();
		var rifle = root.AddComponent<Rifle>();
		var animations = root.AddComponent<RifleAnimations>();
		var animator = ShelterKitchen.Part<Animator>(root, "Model");
		animator.runtimeAnimatorController = new RuntimeAnimatorController { animationClips = new[] { new AnimationClip { name = "Reload", length = 1.5f } } };
		ShelterKitchen.Set(animations, "animator", animator);
		ShelterKitchen.Set(animations, "model", animator.transform);
		foreach (string part in new[] { "zoomingAnimationHelper", "indicatorParent", "barrelNormalPosition", "barrelZoomedPosition" })
		{
			ShelterKitchen.Set(animations, part, ShelterKitchen.Part<Transform>(root, part));
		}
		ShelterKitchen.Set(animations, "slideModel", ShelterKitchen.Part<Transform>(root, "Slide").gameObject);
		ShelterKitchen.Set(animations, "buckshotGameObject", ShelterKitchen.Part<Transform>(root, "Buckshot").gameObject);
		var upgrades = new List<WeaponUpgrade>();
		// Each upgrade gets its own inactive part, named after the upgrade and tagged with its
		// type.
		foreach (Rifle.Upgrade upgrade in System.Enum.GetValues(typeof(Rifle.Upgrade)))
		{
			var part = ShelterKitchen.Part<WeaponUpgrade>(root, upgrade.ToString());
			ShelterKitchen.Set(part, "upgradeType", upgrade);
			part.gameObject.SetActive(false);
			upgrades.Add(part);
		}
		ShelterKitchen.Set(rifle, "weaponUpgrades", upgrades);
		ShelterKitchen.Set(rifle, "rifleAnimations", animations);
		ShelterKitchen.Set(rifle, "colliders", new Collider[] { body });
		ShelterKitchen.Set(rifle, "weaponType", WeaponManager.WeaponType.Rifle);
		ShelterKitchen.Set(rifle, "flashParticle", ShelterKitchen.Part<ParticleSystem>(root, "Flash"));
		ShelterKitchen.Set(rifle, "steamParticle", ShelterKitchen.Part<ParticleSystem>(root, "Steam"));
		ShelterKitchen.Set(rifle, "SpawnpointAtBarrelEnd", ShelterKitchen.Part<Transform>(root, "BarrelEnd"));
		var holder = new GameObject("RifleHolder").AddComponent<WeaponHolder>();
		holder.transform.position = new Vector3(0f, 0f, -3f);
		// The rifle is moved onto its holder before activation, so it wakes in place.
		root.transform.position = holder.transform.position;
		root.SetActive(true);
		// The trigger copy of its body that checks the way to the hand is clear.
		root.GetComponent<MovablePhysics>().SetupPredictingCollisions();
		// Registering with the holder comes after activation and after the prediction collider is
		// set up.
		holder.RegisterMovable(rifle, false, false);
		return rifle;
	}

	[Fact]
	public void LoadingAmmoIntoTheRifleTakesItFromStockAndBothCountsSurviveASave()
	{
		using var errors = new LoggedErrors();
		ShelterService shelter = ShelterKitchen.Start();
		WeaponManager weapons = shelter.WeaponManager;

		weapons.AddAvailableAmmo(WeaponManager.WeaponType.Rifle, 10);
		weapons.AddHeldAmmo(WeaponManager.WeaponType.Rifle, 6);
		// Taking 6 of the 10 available rounds into held leaves 4 available. The -2 lowers held to
		// 4 without raising available.
		weapons.AddHeldAmmo(WeaponManager.WeaponType.Rifle, -2);

		Assert.Equal(4, weapons.CurrentHeldAmmo(WeaponManager.WeaponType.Rifle));
		Assert.Equal(4, weapons.CurrentAvailableAmmo(WeaponManager.WeaponType.Rifle));

		// The save is a snapshot. The extra 30 added after it are dropped when AfterLoad restores
		// the saved counts.
		var save = (WeaponManagerSave)weapons.SaveYourself();
		weapons.AddAvailableAmmo(WeaponManager.WeaponType.Rifle, 30);
		save.AfterLoad();

		Assert.Equal(4, weapons.CurrentHeldAmmo(WeaponManager.WeaponType.Rifle));
		Assert.Equal(4, weapons.CurrentAvailableAmmo(WeaponManager.WeaponType.Rifle));
		// A weapon type that was never given ammo reads as 0 held.
		Assert.Equal(0, weapons.CurrentHeldAmmo(WeaponManager.WeaponType.None));
		Assert.Empty(errors.All);
	}
}
