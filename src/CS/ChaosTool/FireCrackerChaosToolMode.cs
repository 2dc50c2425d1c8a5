/*
 * Shoot mode whose ammo is a firecracker tool object created per shot by ProductTransformator from
 * firecrackerID at a temporary spawn point at the tool tip. Start subscribes IgniteFireCracker to
 * the tip spawn point, so any Firecracker registered there is armed to explode on collision, and
 * each shot shows the fire cursor for fireCursorTime.
 */
using UnityEngine;

namespace CS.ChaosTool
{
    class FireCrackerChaosToolMode : ObjectShootChaosToolMode{
        [SerializeField] int firecrackerID = 18;
        [SerializeField] CustomCursor fireCursor;

        [SerializeField] float fireCursorTime;

        bool fireEnabled = false;

        public override CustomCursor Cursor => fireEnabled ? fireCursor : base.Cursor;

        void Start(){
            // The cursor animation length uses the same fireCursorTime that the fire flag stays on
            // after a shot.
            GUI.GUIKitchen.Me.customCursors.SetCursorAnimationTime(fireCursor, fireCursorTime);
            chaosToolTipSpawnpoint.MovableRegistered += IgniteFireCracker;
        }

        protected override void ShootObject(IMovable movable){
            base.ShootObject(movable);
            fireEnabled = true;
            Game.Coroutines.StartWaitForSeconds(() => {
                fireEnabled = false;
            }, fireCursorTime);
        }

        public override IMovable GetMovableToShoot(){
            var tempSpawnpoint =
                SpawnPoint.CreateTemporarySpawnPointDestroyedOnRegisterMovable(chaosToolTipSpawnpoint.transform.position,
                    chaosToolTipSpawnpoint);
            return ProductsTransformation.ProductTransformator.CreateObject(
                ProductsTransformation.ObjectType.Tool, firecrackerID, tempSpawnpoint) as IMovable;
        }

        protected void IgniteFireCracker(IMovable toIgnite){
            if (toIgnite is Firecracker firecracker){
                firecracker.InitExplosion();
                firecracker.SetExplodeOnCollision(true);
            }
        }
    }
}
