/*
 * A spawn point that holds one weapon. It registers itself with the kitchen object container for
 * its lifetime, shows a put hint and hover outline when the player carries a weapon, and plays
 * pickup or put sounds around the base click handling. A weapon given through
 * RegisterWeaponInterface can be moved back onto the holder through ActionsManager, with its layer
 * set to InMove for the move and restored in either callback. Registering a weapon here makes its
 * rigidbody kinematic; unregistering makes it dynamic again and clears isWeaponAttached.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;

namespace Shelter
{
    public class WeaponHolder : SpawnPoint
    {
        [SerializeField] private string pickupSound;
        [SerializeField] private string putSound;

        /// <summary>
        /// Set when MoveRifleToBase sends the weapon here and cleared on unregister; while false
        /// and a rifle is in hand, hovering shows the put hint.
        /// </summary>
        private bool isWeaponAttached;
        private IWeapon currentWeapon;

        public override void Awake()
        {
            Game.KitchenServices?.ObjectContainer?.RegisterObject(this);
            base.Awake();
        }

        private void OnDestroy()
        {
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject(this);
        }

        public override void Update()
        {
            if (IsHovered && Player.Me.ActiveMovable is Rifle && isWeaponAttached == false)
                Game.Input.LeftClick.ShowUIHint("tut_put");
        }

        public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
        {
            ShowOutline(over, beforeClick);

            // The outline shows for any hover, but base hover runs only for a held weapon that may
            // be placed here.
            if (Player.Me.ActiveMovable as IWeapon == null)
                return;

            if (!CheckDestination(Player.Me.ActiveMovable, this, false))
                return;

            base.OnHover(over, beforeClick, lookForRange);
        }

        public override void OnLeftClick()
        {
            // Holding a weapon means putting it; an empty hand with something in spawn means
            // taking it. Other clicks skip base handling.
            if (Player.Me.ActiveMovable as IWeapon != null)
            {
                base.OnLeftClick();
                MasterAudio.PlaySound(putSound);
            }
            else if (spawn != null && Player.Me.ActiveMovable == null)
            {
                base.OnLeftClick();
                MasterAudio.PlaySound(pickupSound);
            }

            // After any click, a registered weapon that has drifted 5 cm or more from the holder
            // is pulled back if the hand holds no weapon and currentWeapon has been registered.
            if (CanMoveRifleToBase())
                MoveRifleToBase();
        }

        private bool CanMoveRifleToBase()
        {
            // !(x != null) equals x == null: the hand holds nothing or something that is not a
            // weapon.
            return currentWeapon != null &&
                   (Player.Me.ActiveMovable.IsNull() || !(Player.Me.ActiveMovable as IWeapon != null)) &&
                   (Vector3.Distance(currentWeapon.gameObject.transform.position, transform.position) >= 0.05f);
        }

        public void RegisterWeaponInterface(IWeapon weapon)
        {
            currentWeapon = weapon;
        }

        public void MoveRifleToBase()
        {
            if (currentWeapon == null)
                return;

            // The layer is switched before the move and reverted by both callbacks, so success and
            // failure both leave the weapon on its own layer again.
            currentWeapon.PutWeaponOntoHolder();
            ChangeRifleLayer();
            isWeaponAttached = true;
            ActionsManager.Me.Move(currentWeapon, this, AfterPutSuccessful, AfterPutFailed);
        }

        private void AfterPutSuccessful()
        {
            RevertRifleLayer();
            Game.KitchenServices.KitchenInput.RestoreClick(true);
            RepairMode.Me.TurnOff();
        }

        private void AfterPutFailed()
        {
            RevertRifleLayer();
            Game.KitchenServices.KitchenInput.RestoreClick(true);
            RepairMode.Me.TurnOff();
        }

        private void ChangeRifleLayer()
        {
            MovableBackup.SetLayer(currentWeapon, LayerMask.NameToLayer("InMove"), null);
        }

        private void RevertRifleLayer()
        {
            MovableBackup.RevertLayer(currentWeapon);
        }

        public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true,
            bool fromSave = false)
        {
            base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
            // A kinematic body keeps the stored weapon from being moved by physics.
            if (toRegister.PhysicsController.MoveRigidbody != null)
            {
                toRegister.PhysicsController.MoveRigidbody.isKinematic = true;
            }
        }

        public override IMovable UnregisterMovable(IMovable what, bool stayInHand = false)
        {
            if (what.PhysicsController.MoveRigidbody != null)
            {
                what.PhysicsController.MoveRigidbody.isKinematic = false;
            }

            isWeaponAttached = false;
            return base.UnregisterMovable(what, stayInHand);
        }
    }
}
