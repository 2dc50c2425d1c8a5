/*
 * Bullet-based mode that replaces a movable it reaches with a random object. Awake fills an ID
 * collection with every available product, container, tool and dummy movable ID and hands it to
 * the spawner. On reaching a movable, the trash spawn point is moved onto it, the movable is moved
 * into the trash through ActionsManager, and a random object spawns at the target's former
 * position and rotation. Hovering a movable switches to onTargetCursor.
 */
using ProductsTransformation;
using UnityEngine;
using LanleTix;

namespace CS.ChaosTool
{
    using ObjectType = ProductsTransformation.ObjectType;

    public class RandomizerChaosToolMode : BulletChaosToolMode
    {
        [SerializeField] private MagicalObjectsSpawner spawner = null;
        [SerializeField] private TrashSpawnPoint trash = null;
        
        [SerializeField] private CustomCursor onTargetCursor;

        private bool onTarget;

        public override CustomCursor Cursor => onTarget ? onTargetCursor : base.Cursor;

        private void Awake()
        {
            var collection = new ObjectsIDCollection();
            
            Game.Configurations.Common.ObjectsTransformations
                .GetAllAvailableProductsIDs()
                .ForEach(o => collection.AddID(ObjectType.Product, o));
            Game.Configurations.Common.ObjectsTransformations
                .GetAllAvailableContainersIDs()
                .ForEach(o => collection.AddID(ObjectType.Container, o));
            Game.Configurations.Common.ObjectsTransformations
                .GetAllAvailableToolsIDs()
                .ForEach(o => collection.AddID(ObjectType.Tool, o));
            Game.Configurations.Common.ObjectsTransformations
                .GetAllAvailableDummyMovablesIDs()
                .ForEach(o => collection.AddID(ObjectType.DummyMovable, o));
                
            spawner.Initialize();
            spawner.SetObjectsIDCollection(collection);
        }

        public override void HandleHover(Clickable clickable, bool over)
        {
            base.HandleHover(clickable, over);
            // Non-movable clickables clear the on-target flag.
            if (clickable is IMovable)
                onTarget = over;
            else
                onTarget = false;
        }

        public override void HandleOnTargetReached(Clickable clickable)
        {
            if (clickable is IMovable movable)
            {
                trash.gameObject.transform.position = clickable.gameObject.transform.position;
                
                // Captured before the move so both callbacks spawn where the target stood, not
                // where it ends up.
                var p = clickable.gameObject.transform.position;
                var r = clickable.gameObject.transform.rotation;
                
                ActionsManager.Me.Move(movable, trash,
                    () =>
                    {
                        spawner.SetCustomSpawnPosition(p, r);
                        spawner.SpawnRandomObjectFromCollectionLooped();
                    }, () =>
                    {
                        Object.Destroy(movable.gameObject);
                        spawner.SetCustomSpawnPosition(p, r);
                        spawner.SpawnRandomObjectFromCollectionLooped();
                    }
                );
            }
        }
    }
}
