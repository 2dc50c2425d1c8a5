/*
 * Base for modes that throw an object from the tool tip on left click. HandleLeftClick asks
 * GetMovableToShoot for a movable; null plays the empty-magazine sound, otherwise ShootObject
 * activates it, throws it through ActionsManager with shootForce and plays the shot sound at its
 * position. Right click and hold are off.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

namespace CS.ChaosTool
{
    public class ObjectShootChaosToolMode : ChaosToolMode
    {
        [SerializeField] protected string modeName = "";

        [SerializeField] protected float shootForce = 1f;
        [SerializeField] protected string emptyMagSound = "";
        [SerializeField] protected string shootAudio = "";
        [SerializeField] protected SpawnPoint chaosToolTipSpawnpoint;

        protected float elapsedHoldTime = 0f;
        public override string Id => modeName;
        public override bool CombatModeEnabled => true;

        public override bool LeftClickEnabled => true;

        public override bool LeftHoldEnabled => true;

        public override bool RightClickEnabled => false;
        public override bool RightHoldEnabled => false;

        protected virtual void ShootObject(IMovable movable)
        {
            if (!movable.gameObject.activeSelf)
            {
                movable.gameObject.SetActive(true);
            }
            ActionsManager.Me.Throw(movable, true, shootForce, true);
            MasterAudio.PlaySound3DAtVector3AndForget(shootAudio, movable.gameObject.transform.position);
        }
        
        public virtual IMovable GetMovableToShoot()
        {
            // With this default the mode only plays the empty-magazine sound; subclasses override
            // it to supply ammo.
            return null;
        }

        public override void HandleLeftClick()
        {
            var movableToShoot = GetMovableToShoot();
            elapsedHoldTime = 0f;
            if (movableToShoot == null)
            {
                MasterAudio.PlaySound3DAtTransform(emptyMagSound, transform);
                return;
            }

            ShootObject(movableToShoot);
        }
        
        public override void HandleLeftHold()
        {
            // Hold time accumulates per frame and fires once past LeftClickDelay; HandleLeftClick
            // resets it, so a 0.25 s delay at 60 fps gives a shot about every 16 frames.
            elapsedHoldTime += Time.deltaTime;
            if (elapsedHoldTime > LeftClickDelay)
            {
                HandleLeftClick();
            }
        }
    }
}
