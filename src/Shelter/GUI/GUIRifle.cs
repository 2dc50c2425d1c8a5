/*
 * Drives the rifle HUD: loaded and carried ammo, magazine size, the no-ammo message, the mutant
 * hit marker and the scope overlay. It listens to the weapon manager for equip, unequip and
 * carried-ammo events. Equipping a rifle stores it in HeldRifle and calls Show, which subscribes
 * to that rifle's events and pushes its current values into every widget. Unequipping calls Hide
 * before clearing HeldRifle. Visibility fades use DOTween, and each new fade cancels the one still
 * running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using JetBrains.Annotations;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using Object = UnityEngine.Object;

namespace Shelter.GUI
{
    public class GUIRifle : MonoBehaviour
    {
        [SerializeField] private CanvasGroup generalCanvasGroup;
        [SerializeField] private Image currentAmmoIcon;
        [SerializeField] private TMP_Text currentAmmoText;
        [SerializeField] private TMP_Text magazineSizeText;
        [SerializeField] private Image ammoInHandIcon;
        [SerializeField] private TMP_Text ammoInHandText;
        [SerializeField] private Color neutralIconColor;
        [SerializeField] private TMP_ColorGradient neutralTextColor;
        [SerializeField] private TMP_ColorGradient badColor;
        [SerializeField] private CanvasGroup messageCanvasGroup;

        [SerializeField] private Image hitIndicator;

        [SerializeField] private float appearTime = 1f;
        [SerializeField] private float colorAnimationTime = 0.2f;
        [SerializeField] private float hitAnimTime = 0.1f;
        [SerializeField] private GameObject scopeObject;
        [SerializeField] private CanvasGroup scopeCanvasGroup;
        [SerializeField] private CanvasGroup scopeCanvasGroupFadeOverlay;

        public bool IsShown { get; private set; }
        /// <summary>
        /// Also true during the zoom transitions, because the scope object is switched on for
        /// ZoomingIn and ZoomingOut as well as for steady zoom.
        /// </summary>
        public bool IsZooming => HeldRifle != null && scopeObject.activeSelf;
        private Tween generalVisibilityTween;
        private Sequence hitIndicatorTween;
        private Rifle HeldRifle { get; set; }

        private WeaponManager WeaponManager => Game.CurrentShelterGameService.WeaponManager;

        private void Start()
        {
            WeaponManager.onEquipWeapon += WeaponManager_onEquipWeapon;
            WeaponManager.onUnequipWeapon += WeaponManager_onUnequipWeapon;
            Game.CurrentShelterGameService.WeaponManager.HeldAmmoChanged += WeaponManager_HeldAmmoChanged;

            // IsShown starts false, so an unforced Hide would return early; forcing it fades the
            // HUD out until a rifle is equipped.
            if (!IsShown)
            {
                Hide(true);
            }
        }

        private void Update()
        {
            if (!IsShown)
            {
                return;
            }

            // Clicking while both the magazine and the reserve are empty brings the no-ammo
            // message back up.
            if (Game.Input.LeftClick.GetButtonDown())
            {
                CheckNoAmmo();
            }
        }

        private void OnDestroy()
        {
            if (WeaponManager != null)
            {
                WeaponManager.onEquipWeapon -= WeaponManager_onEquipWeapon;
                WeaponManager.onUnequipWeapon -= WeaponManager_onUnequipWeapon;
                WeaponManager.HeldAmmoChanged -= WeaponManager_HeldAmmoChanged;
            }
        }

        private void Show()
        {
            if (IsShown)
            {
                return;
            }

            IsShown = true;

            CancelTween(generalVisibilityTween);
            generalVisibilityTween = generalCanvasGroup.DOFade(1, appearTime);
            HeldRifle.StateChanged += Rifle_StateChanged;
            HeldRifle.DamageablesHit += RifleDamageablesHit;
            HeldRifle.LoadedAmmoChanged += Rifle_LoadedAmmoChanged;
            HeldRifle.UpgradeAdded += Rifle_UpgradeAdded;
            messageCanvasGroup.alpha = 0;

            Rifle_StateChanged(HeldRifle.CurrentState);
            Rifle_LoadedAmmoChanged(HeldRifle.LoadedAmmo);
            // Called directly with the manager's current count so the reserve display is filled at
            // once.
            WeaponManager_HeldAmmoChanged(WeaponManager.WeaponType.Rifle, WeaponManager.CurrentHeldAmmo(WeaponManager.WeaponType.Rifle));
            UpdateMagazineSize();
            // The hit marker starts transparent; only RifleDamageablesHit fades it in.
            hitIndicator.color = hitIndicator.color.With(a: 0);
        }

        private void Hide(bool force = false)
        {
            if (!force && !IsShown)
            {
                return;
            }

            IsShown = false;

            CancelTween(generalVisibilityTween);
            generalVisibilityTween = generalCanvasGroup.DOFade(0, appearTime);
            
            if (HeldRifle != null)
            {
                HeldRifle.StateChanged -= Rifle_StateChanged;
                HeldRifle.DamageablesHit -= RifleDamageablesHit;
                HeldRifle.LoadedAmmoChanged -= Rifle_LoadedAmmoChanged;
                HeldRifle.UpgradeAdded -= Rifle_UpgradeAdded;
            }
        }

        private void WeaponManager_HeldAmmoChanged(WeaponManager.WeaponType weaponType, int heldAmmo)
        {
            if (weaponType == WeaponManager.WeaponType.Rifle)
            {
                ammoInHandText.text = heldAmmo.ToString();
                // Zero carried ammo blinks the number red and tints the icon. A nonzero count
                // tweens the icon back to neutral only when its color differs.
                if (heldAmmo == 0)
                {
                    BlinkTextRed(ammoInHandText);
                    ammoInHandIcon.DOColor(badColor.topLeft, colorAnimationTime);
                }
                else if (ammoInHandIcon.color != neutralIconColor)
                {
                    ammoInHandIcon.DOColor(neutralIconColor, colorAnimationTime);
                }
                // This handler is subscribed from Start whether or not a rifle is equipped, so it
                // can run with no rifle held; the ammo check reads HeldRifle and is skipped then.
                if (!HeldRifle.IsNull())
                {
                    CheckNoAmmo();
                }
            }
        }

        private void Rifle_LoadedAmmoChanged(int loadedAmmo)
        {
            currentAmmoText.text = loadedAmmo.ToString();
            if (loadedAmmo == 0)
            {
                BlinkTextRed(currentAmmoText);
                currentAmmoIcon.DOColor(badColor.topLeft, colorAnimationTime);
            }
            else if (currentAmmoIcon.color != neutralIconColor)
            {
                currentAmmoIcon.DOColor(neutralIconColor, colorAnimationTime);
            }
            CheckNoAmmo();
        }

        /// <summary>
        /// Turns off the vertex gradient so a flat color can tween from neutral to red and back
        /// (two yoyo loops). It then sets white and re-enables the gradient, so the gradient colors
        /// show unmodified.
        /// </summary>
        private void BlinkTextRed(TMP_Text text)
        {
            text.enableVertexGradient = false;
            text.color = neutralTextColor.topLeft;
            text.DOColor(badColor.topLeft, colorAnimationTime).SetLoops(2, LoopType.Yoyo).OnComplete(() =>
            {
                text.color = Color.white;
                text.enableVertexGradient = true;
            });
        }

        private void CheckNoAmmo()
        {
            // The alpha test keeps a new trigger from starting while the message is up. With
            // appearTime 1 and hitAnimTime 0.1, the message fades in over 0 to 0.1 s and out over
            // 2.0 to 2.1 s.
            if (HeldRifle.LoadedAmmo == 0 && WeaponManager.CurrentHeldAmmo(WeaponManager.WeaponType.Rifle) == 0 && messageCanvasGroup.alpha == 0)
            {
                var sequence = DOTween.Sequence();
                sequence.Append(messageCanvasGroup.DOFade(1, hitAnimTime)); 
                sequence.Insert(appearTime * 2, messageCanvasGroup.DOFade(0, hitAnimTime)); 
            }
        }
        
        private void Rifle_UpgradeAdded(Rifle.Upgrade upgrade)
        {
            if (upgrade == Rifle.Upgrade.Magazine)
            {
                UpdateMagazineSize();
            }
        }
        
        private void UpdateMagazineSize()
        {
            magazineSizeText.text = HeldRifle.MagazineSize.ToString();
        }

        private void Rifle_StateChanged(Rifle.State state)
        {
            // Without the scope upgrade the scope is hidden and nothing else changes; scopeObject
            // keeps its last state.
            if (!HeldRifle.HasUpgrade(Rifle.Upgrade.Scope))
            {
                scopeCanvasGroup.alpha = 0;
                return;
            }

            var showScopeObject = true;

            // The overlay covers each zoom transition. It fades in over half of ZoomTime, then the
            // model is moved and the scope shown or hidden at full cover, then the overlay fades
            // out. With a ZoomTime of 0.4, each half takes 0.2 s.
            if (state == Rifle.State.ZoomingIn)
            {
                DOTween.Sequence()
                    .Append(scopeCanvasGroupFadeOverlay.DOFade(1, HeldRifle.ZoomTime / 2))
                    .AppendCallback(() =>
                    {
                        HeldRifle.RifleAnimations.MoveModel(false);
                        scopeCanvasGroup.alpha = 1;
                    })
                    .Append(scopeCanvasGroupFadeOverlay.DOFade(0, HeldRifle.ZoomTime / 2));
            }
            else if (state == Rifle.State.ZoomingOut)
            {
                DOTween.Sequence()
                    .Append(scopeCanvasGroupFadeOverlay.DOFade(1, HeldRifle.ZoomTime / 2))
                    .AppendCallback(() =>
                    {
                        HeldRifle.RifleAnimations.MoveModel(true);
                        scopeCanvasGroup.alpha = 0;
                    })
                    .Append(scopeCanvasGroupFadeOverlay.DOFade(0, HeldRifle.ZoomTime / 2));
            }
            else if (state == Rifle.State.Zooming || state == Rifle.State.ShootingWithZoom)
            {
                scopeCanvasGroup.alpha = 1;
            }
            else
            {
                showScopeObject = false;
                scopeCanvasGroup.alpha = 0;
            }
            
            if (scopeObject.activeSelf != showScopeObject)
            {
                scopeObject.SetActive(showScopeObject);
            }
        }

        private void RifleDamageablesHit(IReadOnlyList<IShootable> showDamage)
        {
            // Only a hit list containing at least one mutant component flashes the marker.
            if (!showDamage.OfType<MutantShootableComponent>().Any())
            {
                return;
            }
            
            // A new hit cancels a running flash. With hitAnimTime 0.1, the marker fades in over 0
            // to 0.1 s, holds, and fades out over 0.2 to 0.3 s.
            CancelTween(hitIndicatorTween);
            hitIndicatorTween = DOTween.Sequence();
            hitIndicatorTween.Append(hitIndicator.DOFade(1, hitAnimTime)); 
            hitIndicatorTween.Insert(hitAnimTime * 2, hitIndicator.DOFade(0, hitAnimTime)); 
        }

        private void WeaponManager_onEquipWeapon(IWeapon weapon)
        {
            // The property pattern also rejects a null weapon.
            if (weapon is {WeaponType: WeaponManager.WeaponType.Rifle})
            {
                HeldRifle = (Rifle) weapon;
                Show();
            }
        }
		
        private void WeaponManager_onUnequipWeapon(IWeapon weapon)
        {
            if (weapon is {WeaponType: WeaponManager.WeaponType.Rifle})
            {
                // Hide must run before HeldRifle is cleared, since it unsubscribes from that
                // rifle's events.
                Hide();
                HeldRifle = null;
            }
        }

        private void CancelTween([CanBeNull] Tween tween)
        {
            if (tween == null)
            {
                return;
            }
            // Tweens that have finished are left alone; only one still in progress is killed.
            if (!tween.IsComplete())
            {
                tween.Kill();
            }
        }
    }
}
