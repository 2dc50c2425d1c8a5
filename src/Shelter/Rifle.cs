/*
 * A carried rifle: once the weapon manager's equip event names it, it reads input every frame to
 * reload, fire and zoom, and tracks this through a State value whose changes are announced by
 * StateChanged. Each shot is a coroutine. It casts a ray from the camera, tells listeners through
 * onShot, damages and pushes what it hits, spends a round, waits ZoomTime, returns the state and
 * raises the static onShootingEnd. Zooming changes the camera FOV and runs rifle animations, and
 * releasing zoom during a shot is put off until onShootingEnd. Unlocked WeaponUpgrade children
 * change magazine size, damage, piercing, shot sound and scope FOV. Save and load restore the
 * loaded ammo and the unlocked upgrades.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using TMPro;
using UnityEngine;
using LanleTix;

namespace Shelter
{
	public class Rifle : DummyMovable, IWeapon
    {
	    #region Constants

	    private const string RIFLE_SHOT_HINT = "tut_shot";
	    private const string RIFLE_ZOOM_HINT = "tut_zoom";
	    private const string RIFLE_RELOAD_HINT = "DLC_Shelter_reload";
	    /// <summary>
	    /// Used with the next constant to build the upwards modifier of the impact push: the
	    /// rifle's height above the target times 3, clamped to 0..1.5. At 0.4 above this gives 1.2,
	    /// at 0.8 above it is clamped to 1.5, and below the target it is 0.
	    /// </summary>
	    private const float UPWARD_FORCE_MULTIPLIER_FOR_BULLET_IMPACT = 3.0f;
	    private const float MAX_UPWARDS_FORCE_FOR_BULLET_IMPACT = 1.5f;

	    #endregion

	    #region Enums

	    /// <summary>
	    /// Shot starts only from Free or Zooming. A shot from Zooming runs as ShootingWithZoom and
	    /// returns to Zooming. ZoomingIn and ZoomingOut last while the zoom animations play.
	    /// </summary>
	    public enum State 
        {
            Free,
            ZoomingIn,
            ZoomingOut,
            ShootingWithZoom,
            Zooming,
            Reloading,
            Shooting,
        }

        public enum Upgrade
        {
            OuterBarrel,
            Silencer,
            Magazine,
            Scope,
        }

        #endregion

        #region Events
        public event Action<State> StateChanged;

        /// <summary>
        /// Receives shootablesCache itself, which is cleared when the next shot's hits are
        /// processed.
        /// </summary>
        public event Action<IReadOnlyList<IShootable>> DamageablesHit;
        public event Action<Upgrade> UpgradeAdded;
        public event Action<int> LoadedAmmoChanged;

        /// <summary>
        /// Static, so it is shared by every Rifle. It is raised at the end of each completed shot,
        /// and StartZoomingOut is attached to it while a zoom release is put off.
        /// </summary>
        public static Action onShootingEnd;
        /// <summary>
        /// With a silencer it gets the nearest hit point and the silenced hearing distance, and
        /// fires only if the ray hit something. Without one it gets Vector3.zero and
        /// float.MaxValue.
        /// </summary>
        public static Action<Vector3, float> onShot;

        #endregion

        #region Serialized Fields

		[Header("Shooting")]
        [SerializeField]
		private float additionalForwardOffsetForBullet = 1f;

        [Header("Rifle")]
        [SerializeField]
        private WeaponManager.WeaponType weaponType;
        /// <summary>
        /// Disabled while the rifle is equipped and enabled again on unequip.
        /// </summary>
        [SerializeField]
        private Collider[] colliders;
        
        
        [Header("Upgrades")]
        [SerializeField]
        private List<WeaponUpgrade> weaponUpgrades;
        
        [Header("Shots Visual")]
        [SerializeField]
        private Transform SpawnpointAtBarrelEnd;
        [SerializeField]
        private ParticleSystem flashParticle;
        [SerializeField]
        private ParticleSystem steamParticle;
		[SerializeField]
		private VFXType shotSmokeParticles = VFXType.RifleSmoke;

		[Header("Sounds")]
        [SerializeField]
        private string shotSound;
        [SerializeField]
        private float delayShotSound;
        [SerializeField]
        private string barrelShotSound;
        [SerializeField]
        private float barrelDelayShotSound;
        [SerializeField]
        private string silencerShotSound;
        [SerializeField]
        private float silencerDelayShotSound;
        
        
        [SerializeField]
        private RifleAnimations rifleAnimations;
        #endregion

        #region Cache
        /// <summary>
        /// Set while a shot routine is held. HandleShooting starts no new shot while it is
        /// non-null, and it is cleared at the end of Shot and in Unequip.
        /// </summary>
        private Coroutine currentShotCoroutine = null;

        private State currentState;
        private int loadedAmmo = 0;
        private bool isEquipped = false;
        /// <summary>
        /// While true, ProcessInput ignores all input.
        /// </summary>
        private bool isReloadingFromZoom = false;
        private Rigidbody rigidbody;

        private float followSpeedMod;
        /// <summary>
        /// The FOV that zoom-out and unequip return to. It is read in Start and read again just
        /// before each zoom-in.
        /// </summary>
        private float defaultFov = 0f;
        
        /// <summary>
        /// Set in Start to the first configuration cell whose Type equals weaponType. Range,
        /// damage, zoom time and magazine sizes are read from it.
        /// </summary>
        private Configuration.ShelterWeaponsConfigurationNode.WeaponDataCell weaponDataCell;

		private QualityVFXController vFxController;
		private ParticleSystem shotSmokeActiveParticles;

        private Coroutine zoomingCoroutine;
            
        private float defaultSensitivity = 1f;
		private List<IShootable> shootablesCache = new List<IShootable>();
        #endregion

        #region Properties

        
		public float AdditionalForwardOffsetForBullet { get { return additionalForwardOffsetForBullet; } }
        public WeaponManager.WeaponType WeaponType { get { return weaponType; } }
        public RifleAnimations RifleAnimations { get { return rifleAnimations; } }

        /// <summary>
        /// Clears the reload-from-zoom flag, resets the animations and stops every coroutine on
        /// this behaviour.
        /// </summary>
        public void PutWeaponOntoHolder()
        {
	        isReloadingFromZoom = false;
	        rifleAnimations.ResetAnimations();
	        StopAllCoroutines();
        }

        public IReadOnlyList<WeaponUpgrade> WeaponUpgrades { get { return weaponUpgrades; } }
        public Configuration.ShelterWeaponsConfigurationNode.WeaponDataCell WeaponDataCell { get { return weaponDataCell; } }
        /// <summary>
        /// The same value also sets how long a shot waits before it ends, and the FOV tween length.
        /// </summary>
        public float ZoomTime { get { return weaponDataCell.ZoomTime; } }
        
        /// <summary>
        /// StateChanged fires only when the value really changes. Assigning currentState directly
        /// skips the event.
        /// </summary>
        public State CurrentState
        { 
            get { return currentState; }
            set
            {
                if (currentState != value)
                {
                    currentState = value;
                    StateChanged?.Invoke(value);
                }
            }
        }
        /// <summary>
        /// Like CurrentState, this raises its event only on a change, so LoadedAmmo-- in Shot
        /// notifies listeners.
        /// </summary>
        public int LoadedAmmo 
        { 
            get { return loadedAmmo; } 
            set
            {
                if (value != loadedAmmo)
                {
                    loadedAmmo = value; 
                    LoadedAmmoChanged?.Invoke(value);
                }
            }
        }
        /// <summary>
        /// Returns the upgraded size only when the first Magazine upgrade exists and is unlocked. A
        /// missing or locked upgrade gives the base size.
        /// </summary>
        public int MagazineSize 
        { 
            get 
            {
                var upgrade = weaponUpgrades.FirstOrDefault(weaponUpgrade => weaponUpgrade.UpgradeType == Upgrade.Magazine);
                if(upgrade == null)
                {
                    return weaponDataCell.MagazineData.withoutUpgrade;
                }
                else if(!upgrade.IsUnlocked)
                {
                    return weaponDataCell.MagazineData.withoutUpgrade;
                }
                return weaponDataCell.MagazineData.withUpgrade;
            } 
        }
        /// <summary>
        /// Reads the reserve for WeaponType.Rifle from the weapon manager, whatever this instance's
        /// weaponType is.
        /// </summary>
        public int ReloadableAmmo
        {
            get { return WeaponManager.CurrentHeldAmmo(Shelter.WeaponManager.WeaponType.Rifle); }
        }
        public Rigidbody Rigidbody 
        { 
            get 
            {
                return rigidbody;
            }
        }
        private WeaponManager WeaponManager => Game.CurrentShelterGameService.WeaponManager;
        #endregion

        #region Main Logic

		/// <summary>
		/// Registration with the WeaponHolder waits until one can be found. The check of the
		/// player's active movable runs one frame after Start.
		/// </summary>
		protected virtual void Start()
		{
			Game.Coroutines.StartWaitForPredicate(() => FindWeaponHolder() != null, () =>
			{
				WeaponHolder weaponHolder = FindWeaponHolder();
				if (weaponHolder != null)
				{
					weaponHolder.RegisterWeaponInterface(this);
				}
			});
			
			rigidbody = GetComponent<Rigidbody>();
			defaultFov = FpsCamera.Me.GetFOV();

            Game.CurrentShelterGameService.WeaponManager.onEquipWeapon += Equip;
            Game.CurrentShelterGameService.WeaponManager.onUnequipWeapon += Unequip;
            weaponDataCell = Game.Configurations.Shelter.Weapons.WeaponsDataCells.FirstOrDefault(x => x.Type == WeaponType);

            Game.Coroutines.StartWaitForNextFrame(() =>
            {
	            if (Player.Me.ActiveMovable == this)
	            {
		            Game.CurrentShelterGameService.WeaponManager.UpdateActiveWeapon(this);
	            }
            });
            
            IsAutoThrown = false;
        }

		/// <summary>
		/// Returns null when kitchen services or their object container are absent, or when no
		/// WeaponHolder is listed.
		/// </summary>
		internal static WeaponHolder FindWeaponHolder()
		{
			return Game.KitchenServices?.ObjectContainer?.GetObjects<WeaponHolder>(false).FirstOrDefault();
		}

        /// <summary>
        /// onShootingEnd is static, so the handler is removed here as well; otherwise it would keep
        /// pointing at this destroyed rifle.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            Game.CurrentShelterGameService.WeaponManager.onEquipWeapon -= Equip;
            Game.CurrentShelterGameService.WeaponManager.onUnequipWeapon -= Unequip;
            onShootingEnd -= StartZoomingOut;
        }

        /// <summary>
        /// While player movement is disabled, both the base update and all rifle handling are
        /// skipped.
        /// </summary>
        public override void Update()
        {
            if(!Game.KitchenServices.KitchenInput.PlayerMovementEnabled)
            {
                return;
            }
            base.Update();
            ProcessActiveBehaviour();
        }
        
        /// <summary>
        /// Animations may hold back input for a frame, but the rifle's position is still processed
        /// each frame while it is equipped.
        /// </summary>
        private void ProcessActiveBehaviour()
        {
            if (isEquipped)
            {
                rifleAnimations.HandleAnimations(out bool stopAnims);
                if (!stopAnims)
                {
                    ProcessInput();    
                }
                rifleAnimations.ProcessRiflePosition();
            }
        }

        /// <summary>
        /// Reloading is checked before the hover block, so a reload can start while hovering blocks
        /// shooting. A blocked frame also skips zoom handling.
        /// </summary>
        private void ProcessInput()
        {
	        if (CS.GUI.GUIGenericWindow.AnyWindowActive || isReloadingFromZoom)
	        {
		        return;
	        }
	        
            TryReloading();

            if (TryBlockShooting())
            {
	            return;
            }
            
            HandleShooting();
            HandleZooming();
        }
        
        /// <summary>
        /// GetButton reads the held state, so UnHoldZoom runs on every frame the button is up.
        /// </summary>
        private void HandleZooming()
        {
	        var zoomButton = Game.Input.JoystickControl ? Game.Input.ShelterRifleZoom : Game.Input.RightClick;
            if (zoomButton.GetButton(true, RIFLE_ZOOM_HINT)) 
            {
                HoldZoom();
            }
            else
            {
                UnHoldZoom();
            }
        }

        /// <summary>
        /// Fires on the press only, so holding the button gives one shot.
        /// </summary>
        private void HandleShooting()
        {
	        var shootingButton = Game.Input.JoystickControl ? Game.Input.ShelterRifleFire : Game.Input.LeftClick;
            if (shootingButton.GetButtonDown(true, RIFLE_SHOT_HINT) && currentShotCoroutine == null)
            {
                currentShotCoroutine = StartCoroutine(Shot());
            }
        }

        /// <summary>
        /// Uses the hovered object, or the last hovered one when nothing is hovered now, and blocks
        /// if its CustomHoverBehaviour says so.
        /// </summary>
        private static bool TryBlockShooting()
        {
	        var hovered = Game.KitchenServices.KitchenInput.CurrentHovered ?? Game.KitchenServices.KitchenInput.LastHovered;
	        var customHover = hovered?.GetComponent<CustomHoverBehaviour>();
	        if (customHover != null && (customHover.BlockShooting))
	        {
		        return true;
	        }

	        return false;
        }

        /// <summary>
        /// When Free, the magazine is not full and the reserve has ammo, an empty magazine reloads
        /// without the button. With a 5-round magazine, 0 loaded and 3 in reserve, a reload starts
        /// at once. The started routine sets Reloading before its first yield, so the same check
        /// does not start it again on the next frame.
        /// </summary>
        private void TryReloading()
        {
	        var reloadButton = Game.Input.ShelterReloadAmmo;
	        if (CurrentState == State.Free && loadedAmmo < MagazineSize && ReloadableAmmo > 0)
	        {
		        if (loadedAmmo == 0 || reloadButton.GetButton(true, RIFLE_RELOAD_HINT))
		        {
			        StartCoroutine(Reloading());
			        return;
		        }
	        }
	        else if (CurrentState == State.Zooming && loadedAmmo == 0 && ReloadableAmmo > 0)
	        {
		        StartCoroutine(ReloadFromZoomRoutine());
	        }
        }
        
        /// <summary>
        /// Restores the FOV only outside the zoom states, so a shot taken while Free puts back any
        /// changed FOV, and the zoom FOV is kept while zoomed.
        /// </summary>
        private void RevertFov()
        {
	        if (FpsCamera.Me.GetFOV() != defaultFov && CurrentState != State.Zooming && CurrentState != State.ZoomingIn && CurrentState != State.ZoomingOut)
	        {
		        FpsCamera.Me.ChangeCamerasFOV(defaultFov, weaponDataCell.ZoomTime);
	        }
        }
        
		/// <summary>
		/// Being thrown while zoomed starts a zoom-out.
		/// </summary>
		public override void OnThrow()
		{
			base.OnThrow();
			if (CurrentState == State.Zooming)
			{
				StartZoomingOut();
			}

			isReloadingFromZoom = false;
		}

		/// <summary>
		/// Only Free can start a zoom, so holding the button during a shot or a reload waits until
		/// the state returns to Free.
		/// </summary>
		private void HoldZoom()
        {
	        if (CurrentState == State.Free)
            {
                zoomingCoroutine = StartCoroutine(Zooming());
            }
        }

		/// <summary>
		/// From Zooming this starts the zoom-out, which sets ZoomingOut at once, so the next frame
		/// does not start it again.
		/// </summary>
		private void UnHoldZoom()
        {
	        if (CurrentState == State.Zooming)
	        {
		        StartZoomingOut();
	        }
	        
            if (CurrentState == State.ShootingWithZoom)
            {
                // Releasing zoom mid-shot cannot leave the zoom at once; zoom-out is deferred
                // until the shot ends. This runs every frame while the state lasts, so the handler
                // is removed before it is added, to be added only once.
                onShootingEnd -= StartZoomingOut;
                onShootingEnd += StartZoomingOut;
            }
        }
        
        /// <summary>
        /// defaultFov is read again just before the change, so zoom-out returns to the FOV in use
        /// at that moment. The state stays ZoomingIn until the ZoomIn animation routine finishes.
        /// </summary>
        private IEnumerator Zooming()
        {
	        if (CurrentState != State.ShootingWithZoom)
	        {
		        CurrentState = State.ZoomingIn;
		        var zoomTime = weaponDataCell.ZoomTime;
		        var fovToChange = HasUpgrade(Upgrade.Scope) ? weaponDataCell.ScopeData.fovWithUpgrade : weaponDataCell.ScopeData.fovWithoutUpgrade;
		        // The Scope upgrade picks the zoomed FOV.
		        defaultFov = FpsCamera.Me.GetFOV();
		        FpsCamera.Me.ChangeCamerasFOV(fovToChange, zoomTime);

		        yield return StartCoroutine(rifleAnimations.ZoomIn());

		        CurrentState = State.Zooming;
	        }
	        else
	        {
		        CurrentState = State.Zooming;
	        }
        }
        
        /// <summary>
        /// Wraps the coroutine as a plain method so it can be attached to onShootingEnd.
        /// </summary>
        private void StartZoomingOut()
        {
	        StartCoroutine(ZoomingOut());
        }
        
        /// <summary>
        /// The put-off handler is detached here, so a zoom-out started any other way leaves no
        /// handler for a later shot to fire.
        /// </summary>
        private IEnumerator ZoomingOut()
        {
            CurrentState = State.ZoomingOut;
			FpsCamera.Me.ChangeCamerasFOV(defaultFov, weaponDataCell.ZoomTime);
            onShootingEnd -= StartZoomingOut;
	        yield return StartCoroutine(rifleAnimations.ZoomOut());
	        EndZooming();
        }

		/// <summary>
		/// Puts the rifle back to Free from any state.
		/// </summary>
		public void EndZooming()
		{
			if (CurrentState != State.Free)
			{
				CurrentState = State.Free;
			}
		}

		/// <summary>
		/// newAmmo = min(reserve + loaded, magazine), and diff is taken from the reserve. With a
		/// 5-round magazine, 2 loaded and 10 in reserve: 5 loaded, diff 3, 7 left. With 1 in
		/// reserve: 3 loaded, diff 1. The state is Free before LoadedAmmoChanged fires.
		/// </summary>
		private IEnumerator Reloading()
        {
	        CurrentState = State.Reloading;
	        
	        yield return StartCoroutine(rifleAnimations.Reload());
            
            var newAmmo = Mathf.Min(ReloadableAmmo + LoadedAmmo, MagazineSize);
            int diff = newAmmo - loadedAmmo;
            CurrentState = State.Free;
            LoadedAmmo = newAmmo;
            WeaponManager.AddHeldAmmo(Shelter.WeaponManager.WeaponType.Rifle, -diff);
        }

        /// <summary>
        /// Runs the zoom-out to its end, then waits frame by frame for Free before reloading. The
        /// flag blocks input for the whole sequence.
        /// </summary>
        private IEnumerator ReloadFromZoomRoutine()
        {
	        isReloadingFromZoom = true;
	        yield return StartCoroutine(ZoomingOut());
	        while (CurrentState != State.Free)
	        {
		        yield return null;
	        }
	        
	        yield return StartCoroutine(Reloading());
	        isReloadingFromZoom = false;
        }

        /// <summary>
        /// Each branch first stops that group's sound on this transform, so a quick follow-up shot
        /// does not overlap the last one.
        /// </summary>
        private void PlayProperShotSound()
        {
            if (HasUpgrade(Upgrade.Silencer))
            {
                MasterAudio.StopSoundGroupOfTransform(transform, silencerShotSound);
                MasterAudio.PlaySound3DAtTransformAndForget(silencerShotSound, transform, 1f, null, silencerDelayShotSound);
            }
            else if (HasUpgrade(Upgrade.OuterBarrel)) 
            {
                MasterAudio.StopSoundGroupOfTransform(transform, barrelShotSound);
                MasterAudio.PlaySound3DAtTransformAndForget(barrelShotSound, transform, 1f, null, barrelDelayShotSound);
            }
            else
            {
                MasterAudio.StopSoundGroupOfTransform(transform, shotSound);
                MasterAudio.PlaySound3DAtTransformAndForget(shotSound, transform, 1f, null, delayShotSound);
            }
        }

        private IEnumerator Shot()
        {
	        if (CS.GUI.GUIGenericWindow.AnyWindowActive)
	        {
		        yield break;
	        }
	        
            // Needs at least one round and a Free or Zooming state.
            if ((loadedAmmo < 1) || (CurrentState != State.Free && CurrentState != State.Zooming))
            {
                    yield break;
            }
            
            CurrentState = CurrentState == State.Free ? State.Shooting : State.ShootingWithZoom;

            PlayProperShotSound();
            
			// Origin is the camera position moved additionalForwardOffsetForBullet along the aim.
			// Direction is the camera's forward vector.
			Vector3 bulletSpawnPoint = GetDirectionVector() * additionalForwardOffsetForBullet + FpsCamera.Me.transform.position;
			// RaycastAll gives hits in no set order, so they are sorted nearest first for
			// piercing. The mask is every layer except the ignored ones, and triggers are skipped.
			var allHits = Physics.RaycastAll(bulletSpawnPoint, GetDirectionVector(), weaponDataCell.WeaponRange, (~weaponDataCell.LayersToIgnore), QueryTriggerInteraction.Ignore).OrderBy(x => Vector3.Distance(bulletSpawnPoint, x.point)).ToList();

			if (HasUpgrade(Upgrade.Silencer))
			{
				if (allHits.Count > 0)
				{
					onShot?.Invoke(allHits[0].point, weaponDataCell.HearingDistanceWithSilencer);
				}
			}
			else
			{
				onShot?.Invoke(Vector3.zero, float.MaxValue);
			}
			
			ShotVisual();
			AffectShootables(allHits);
            // The round is spent after the hits are handled.
            LoadedAmmo--;
            yield return new WaitForSeconds(weaponDataCell.ZoomTime);

            // State returns before onShootingEnd is raised, so a put-off StartZoomingOut runs from
            // Zooming.
            if (CurrentState == State.Shooting)
            {
                CurrentState = State.Free;
            }
            else if(CurrentState == State.ShootingWithZoom)
            {
                CurrentState = State.Zooming;
            }

            RevertFov();
            onShootingEnd?.Invoke();
            currentShotCoroutine = null;
        }

        /// <summary>
        /// Each hit's IShootable is compared with the previous handled one, so a run of hits on the
        /// same object, such as several of its colliders, is handled once. Leading hits with no
        /// IShootable are skipped because current starts as null. DamageablesHit is raised after
        /// each handled hit that lets the ray go on, with the list so far; a hit that stops the ray
        /// returns before raising it.
        /// </summary>
        private void AffectShootables(List<RaycastHit> allHits)
		{
			shootablesCache.Clear();
			var current = (IShootable)null;
			foreach (var hit in allHits)
			{
				var damageableObject = hit.collider.gameObject.GetComponentInParent<IShootable>();
				if (current != damageableObject)
				{
					current = damageableObject;
					TryRegisterShotOnHitTarget(hit, damageableObject);
					TryApplyForceToHitTarget(hit);

					if (!ShouldTargetBePierced(damageableObject))
					{
						return;
					}

					if (shootablesCache.Count > 0)
					{
						DamageablesHit?.Invoke(shootablesCache);
					}
				}
			}
		}

		/// <summary>
		/// A null target never stops the ray. A blocking target stops it unless OuterBarrel is
		/// unlocked.
		/// </summary>
		private bool ShouldTargetBePierced(IShootable damageableObject)
		{
			if (damageableObject?.BlockPiercingShots() == true && !HasUpgrade(Upgrade.OuterBarrel))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// OuterBarrel selects the upgraded damage. Only targets that received damage are added to
		/// shootablesCache.
		/// </summary>
		private IShootable TryRegisterShotOnHitTarget(RaycastHit hit, IShootable damageableObject)
		{
			if(damageableObject != null)
			{
				damageableObject.GetShot(hit, HasUpgrade(Upgrade.OuterBarrel) ? weaponDataCell.DamageData.withUpgrade : weaponDataCell.DamageData.withoutUpgrade);
				shootablesCache.Add(damageableObject);
			}

			return damageableObject;
		}

		/// <summary>
		/// The Rigidbody comes from the hit or from a parent. A push is applied only when the hit
		/// transform has a ShootableComponent: its ForceToAdd times the mass, as an impulse from
		/// the rifle's position, with the clamped height as upwards modifier.
		/// </summary>
		private void TryApplyForceToHitTarget(RaycastHit rayHit)
		{
			var rigidbody = rayHit.rigidbody ?? rayHit.collider.gameObject.GetComponentInParent<Rigidbody>();
			if (rigidbody != null)
			{
				var additionalForceOnHit = rayHit.transform.GetComponent<ShootableComponent>();
				var force = additionalForceOnHit != null ? additionalForceOnHit.ForceToAdd : weaponDataCell.BulletImpactForce;
				if (additionalForceOnHit != null)
				{
					var heightDifference = transform.position.y - rigidbody.position.y;
					heightDifference = Mathf.Clamp(heightDifference * UPWARD_FORCE_MULTIPLIER_FOR_BULLET_IMPACT, 0f, MAX_UPWARDS_FORCE_FOR_BULLET_IMPACT);

					rigidbody.WakeUp();
					rigidbody.AddExplosionForce(force * rigidbody.mass, transform.position, 0, heightDifference, ForceMode.Impulse);
				}
			}
		}

		/// <summary>
		/// The recoil type follows the shot state set in Shot. The smoke particle is parented at
		/// the barrel end if one is set, else at the rifle.
		/// </summary>
		private void ShotVisual()
        {
            rifleAnimations.Shot();
            Player.Me.cameraShaking.Shake(CurrentState == State.ShootingWithZoom ? CameraShaking.ShakingType.TopDownRecoil : CameraShaking.ShakingType.SmallRecoil);
			if (vFxController == null)
			{
				vFxController = Singleton<QualityManager>.Me.GetVFX(shotSmokeParticles);
				shotSmokeActiveParticles = Singleton<QualityManager>.Me.CreateParticle(vFxController, SpawnpointAtBarrelEnd != null ? SpawnpointAtBarrelEnd : transform);
			}

			shotSmokeActiveParticles.Play();
			flashParticle.Play(true);
            steamParticle.Play(true);
        }
        
        public Vector3 GetDirectionVector()
        {
            return FpsCamera.Me.transform.forward;
        }

        /// <summary>
        /// Activates and unlocks each matching upgrade that is still locked. If an already unlocked
        /// match is found, the method returns without raising UpgradeAdded or the achievement
        /// check.
        /// </summary>
        public void UnlockUpgrades(Upgrade upgrade)
        {
            foreach (var weaponUpgrade in weaponUpgrades.Where(weaponUpgrade => weaponUpgrade.UpgradeType == upgrade))
            {
                if (weaponUpgrade.IsUnlocked)
                {
                    return;
                }
                else
                {
                    if (weaponUpgrade.UpgradeType == Upgrade.Magazine)
                    {
                        rifleAnimations.MagazineUnlocked();
                    }
                    weaponUpgrade.gameObject.SetActive(true);
                    weaponUpgrade.UnlockUpgrade();
                }
            }

            UpgradeAdded?.Invoke(upgrade);
            Game.CurrentShelterGameService.AchievementsService.CheckWeaponUpgrades(weaponUpgrades);
        }

        /// <summary>
        /// Only the first upgrade of the type counts.
        /// </summary>
        public bool HasUpgrade(Upgrade upgradeType)
        {
            var upgrade = weaponUpgrades.FirstOrDefault(weaponUpgrade => weaponUpgrade.UpgradeType == upgradeType);
            return upgrade != null && upgrade.IsUnlocked;
        }

        #endregion

        #region Interface
        /// <summary>
        /// Every weapon's equip event reaches this handler, and it acts only for this rifle. Player
        /// smoothing, crouching and the rifle's own colliders are turned off while it is held.
        /// </summary>
        private void Equip(IWeapon weapon)
        {
            if (weapon != (IWeapon)this)
            {
                return;
            }

            isEquipped = true;
			Player.Me.Smooth = false;
			Player.Me.CrouchAllowed = false;
            foreach (var c in colliders)
            {
                c.enabled = false;
            }
            
            rifleAnimations.RifleEquipped();
        }
        
        /// <summary>
        /// Undoes Equip for this rifle only and tweens the FOV back to defaultFov.
        /// </summary>
        private void Unequip(IWeapon weapon)
        {
            if (weapon != (IWeapon)this)
            {
                return;
            }

			isEquipped = false;
			Player.Me.Smooth = true;
			Player.Me.CrouchAllowed = true;
            FpsCamera.Me.ChangeCamerasFOV(defaultFov, weaponDataCell.ZoomTime);

            rifleAnimations.RifleUnequipped();
            // All coroutines stop here, including a shot in progress, so the state is set back to
            // Free and the shot's lock and its put-off zoom-out are cleared by hand.
            StopAllCoroutines();
            currentShotCoroutine = null;
            onShootingEnd -= StartZoomingOut;
            CurrentState = State.Free;

            foreach (var c in colliders)
            {
                c.enabled = true;
            }
        }

        public void ResetPosition()
        {
            transform.localPosition = Vector3.zero;
        }
        
        /// <summary>
        /// Uses the spawn point target's rotation as the end rotation of a move.
        /// </summary>
        public override Quaternion GetMoveEndRotation(SpawnPoint spawnPoint)
        {
            return spawnPoint.WhereTo.rotation;
        }
        
        #endregion

        #region Save/Load

        /// <summary>
        /// Gives IMovable the Unity gameObject of this component.
        /// </summary>
        UnityEngine.GameObject IMovable.gameObject => base.gameObject;

        /// <summary>
        /// Each saved upgrade goes through UnlockUpgrades, so the events and achievement checks
        /// fire as on a normal unlock. After 0.1 seconds the equip animation plays if the player's
        /// active movable is any Rifle.
        /// </summary>
        public void ApplySave(int loadedAmmo, List<Upgrade> unlockedUpgrades)
        {
            LoadedAmmo = loadedAmmo;
            foreach (var upgrade in unlockedUpgrades)
            {
                UnlockUpgrades(upgrade);
            }

            Game.Coroutines.StartWaitForSeconds(() =>
            {
                if (Player.Me.ActiveMovable is Rifle)
                {
                    rifleAnimations.EquipRifleAnim();
                }
            }, 0.1f);
        }

        public override ISavePack SaveYourself()
        {
            return new RifleSave().Set(this);
        }
        #endregion
        
        /// <summary>
        /// Maps an upgrade to its localisation key. Any other value gives an empty string.
        /// </summary>
        public static string GetUpgradeLocId(Upgrade upgrade)
		{
			switch (upgrade)
			{
				case Upgrade.OuterBarrel: return "shelter_rifleUpgrade_barrel";
				case Upgrade.Magazine: return "shelter_rifleUpgrade_magazine";
				case Upgrade.Scope: return "shelter_rifleUpgrade_scope";
				case Upgrade.Silencer: return "shelter_rifleUpgrade_silencer";
				default: return string.Empty;
			}
		}
	}
}
