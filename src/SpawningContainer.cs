/*
 * A container that carries one product part pinned to it. Setting the part marks it as tied and
 * attaches it through the contains trigger with the below check off. From then on, Update copies
 * the container's position and rotation onto the part every frame. A container that was just
 * bought turns off its normal body for 0.5 s. A save adds the part's global ID, and one frame
 * after loading the part is looked up among registered product parts and set again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

public class SpawningContainer : Container
{
    private ProductPart spawnedProductPart;
    
    /// <summary>
    /// Built once and reused by every purchase delay.
    /// </summary>
    private readonly WaitForSeconds collidersDeactivationTime = new WaitForSeconds(0.5f);

    public void SetSpawnedProductPart(ProductPart newProductPart, bool wasContainerJustBought = false)
    {
        spawnedProductPart = newProductPart;
        spawnedProductPart.PhysicsController.ShouldBeTiedToSpawningContainer = true;
        AttachSpawnedProductPartToContainsTrigger();

        if (wasContainerJustBought)
        {
            StartCoroutine(DeactivateCollidersForSpecifiedTime());
        }
    }
    
    private void AttachSpawnedProductPartToContainsTrigger()
    {
        // Turns off the trigger's below check only for this attach and restores the earlier value,
        // so other attaches keep their usual rule.
        bool originalIgnoresIsBelow = ContainsTrigger.IgnoreIsBelow;
        ContainsTrigger.IgnoreIsBelow = true;
        ContainsTrigger.Attach(spawnedProductPart.PhysicsController, 
            spawnedProductPart.PhysicsController.MovableBackup, null);
        ContainsTrigger.IgnoreIsBelow = originalIgnoresIsBelow;
    }

    private IEnumerator DeactivateCollidersForSpecifiedTime()
    {
        normalBody.SetActive(false);
        yield return collidersDeactivationTime;
        normalBody.SetActive(true);
    }
    
    public override void Update()
    {
        base.Update();

        // Runs after base.Update, so the part ends each frame at the container's exact pose.
        if (!spawnedProductPart.IsNull())
        {
            spawnedProductPart.transform.position = transform.position;
            spawnedProductPart.transform.rotation = transform.rotation;
        }
    }

    public override ISavePack SaveYourself()
    {
        return new SpawningContainerSave().Set(this);
    }
    
    private class SpawningContainerSave : ContainerSave
    {
        /// <summary>
        /// Stays 0 when no part was set at save time.
        /// </summary>
        public int spawnedProductPartGlobalID;
        
        public override MovableSave Set(IMovable movable)
        {
            base.Set(movable);

            if (movable is SpawningContainer spawningContainer && !spawningContainer.spawnedProductPart.IsNull())
            {
                spawnedProductPartGlobalID = spawningContainer.spawnedProductPart.GlobalId;
            }
            return this;
        }

        public override IMovable AfterLoadMovable()
        {
            IMovable x = base.AfterLoadMovable();

            if (x is SpawningContainer spawningContainer)
            {
                // The coroutine runs on the loaded container, so it stops if that container is
                // destroyed.
                spawningContainer.StartCoroutine(AttachSpawnedPartInNextFrameCoroutine(spawningContainer));
            }
            
            return x;
        }

        private IEnumerator AttachSpawnedPartInNextFrameCoroutine(SpawningContainer spawningContainer)
        {
            // Waiting one frame gives loaded product parts time to register before the search.
            yield return null;
            if (Game.KitchenServices?.ObjectContainer == null)
            {
                yield break;
            }
            
            IEnumerable<ProductPart> productParts = Game.KitchenServices.ObjectContainer.GetObjects<ProductPart>(false);
            
            foreach (ProductPart productPart in productParts)
            {
                if (productPart.GlobalId == spawnedProductPartGlobalID)
                {
                    // Each match calls SetSpawnedProductPart without the purchase flag, so
                    // colliders stay on after loading.
                    spawningContainer.SetSpawnedProductPart(productPart);
                }
            }
        }
    }
}
