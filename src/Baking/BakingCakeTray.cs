/*
 * Keeps copies of the prediction colliders of the cake stack on this tray, and of every decoration
 * on that stack, under the tray's own collision-prediction controller, so a movable can be checked
 * against them. Attaching a cake copies the whole stack and subscribes to its stacking and
 * decoration events. CakeStacked, CakePopped and the decoration add and remove handlers then keep
 * the copies in step with the stack. Detaching unsubscribes and destroys every copy. Two
 * dictionaries map each cake and each decoration to its copy, and attachedCake records the cake
 * that is currently on the tray. A click is dropped when ActionsManager reports a predicted
 * collision at the owner spawn point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking
{
    /// <summary>
    /// Container specialised for a cake stack; see the fields at the end for the state its methods
    /// share.
    /// </summary>
    internal class BakingCakeTray : Container
    {
        /// <summary>
        /// Handles a click on the tray: either ignores it, forwards it to the main spawn point for
        /// a held baking form, or falls back to the container's default handling.
        /// </summary>
        public override void OnLeftClick()
        {
            // Stays false unless the callback below runs before PredictCollision returns, because
            // it is read straight after that call.
            bool collision = false;
            // The click is ignored while the container is in checkout or not clickable, and also
            // when a ProductPart is held while the tray is turned down.
            if (this.containerInCheckout || !this.CanBeClicked || (Player.Me.ActiveMovable is ProductPart && this.IsTurnedDown()))
            {
                return;
            }
            // Without an owner spawn point no prediction is made, so the click goes ahead as if
            // nothing collides.
            if (this.OwnerSpawnPoint != null)
            {
                LanleTix.Singleton<ActionsManager>.Me.PredictCollision(Player.Me.ActiveMovable, this.OwnerSpawnPoint, delegate (bool value)
                {
                    collision = value;
                });
            }
            if (!collision)
            {
                // A held baking form is routed to the main spawn point instead of the container's
                // default click.
                if (Player.Me.ActiveMovable is IBakingForm)
                {
                    this.MainSpawnPoint.OnLeftClick();
                    return;
                }
                base.OnLeftClick();
            }
        }

        /// <summary>
        /// After the base attach, a Cake is recorded as the attached cake and its whole stack is
        /// mirrored. Other movables get only the base handling.
        /// </summary>
        public override bool MovableAttached(IMovable movable)
        {
            bool result = base.MovableAttached(movable);
            if (movable is Cake)
            {
                Cake cake = movable as Cake;
                this.attachedCake = cake;
                this.CopyWholeStackPredictColliders(cake);
            }
            return result;
        }

        /// <summary>
        /// Fires when a cake leaves a mirrored stack. Only that cake's collider and the colliders
        /// of its decorations are dropped.
        /// </summary>
        private void StackingComponent_CakePopped(Cake poppedCake)
        {
            this.RemovePredictCollider(poppedCake);
        }

        /// <summary>
        /// Undoes everything MovableAttached and the event handlers set up. It unsubscribes from
        /// the detached cake and from every mirrored cake, then destroys all cake and decoration
        /// copies.
        /// </summary>
        public override bool MovableDetached(IMovable movable)
        {
            bool result = base.MovableDetached(movable);
            if (movable is Cake)
            {
                Cake cake = movable as Cake;
                this.attachedCake = null;
                cake.StackingComponent.CakeStacked -= this.CakeStacked;
                cake.StackingComponent.CakePopped -= this.StackingComponent_CakePopped;
                cake.DecorationComponent.Decorations.OnDecorationItemAdded -= this.Decorations_OnDecorationItemAdded;
                cake.DecorationComponent.Decorations.OnDecorationItemRemoved -= this.Decorations_OnDecorationItemRemoved;
                // Walks from the last index down because each RemovePredictCollider call shrinks
                // cakesColliders. Counting upward would run past the end.
                for (int i = this.cakesColliders.Count - 1; i >= 0; i--)
                {
                    Cake mirroredCake = this.cakesColliders.Keys.ElementAt(i);
                    mirroredCake.StackingComponent.CakeStacked -= this.CakeStacked;
                    mirroredCake.StackingComponent.CakePopped -= this.StackingComponent_CakePopped;
                    mirroredCake.DecorationComponent.Decorations.OnDecorationItemAdded -= this.Decorations_OnDecorationItemAdded;
                    mirroredCake.DecorationComponent.Decorations.OnDecorationItemRemoved -= this.Decorations_OnDecorationItemRemoved;
                    this.RemovePredictCollider(mirroredCake);
                }
                // Removes any decoration copies that the per-cake removal above did not reach,
                // which leaves both dictionaries empty.
                for (int j = this.decorationsColliders.Count - 1; j >= 0; j--)
                {
                    this.RemovePredictCollider(this.decorationsColliders.Keys.ElementAt(j));
                }
            }
            return result;
        }

        /// <summary>
        /// Mirrors the stack starting from its bottom cake. The top cake's decorations are then
        /// added by local position, and duplicates are skipped by the guard in
        /// GetDecorationPredictCollider.
        /// </summary>
        public void CopyWholeStackPredictColliders(Cake cake)
        {
            this.CopyCollidersToSelf(cake.StackingComponent.StackBottomCake);
            foreach (IDecorationItem decorationItem in cake.StackingComponent.StackTopCake.DecorationComponent.Decorations.AttachedItemsCollection)
            {
                this.GetDecorationPredictCollider(decorationItem, cake.StackingComponent.StackBottomCake, decorationItem.gameObject.transform.localPosition);
            }
        }

        /// <summary>
        /// Copies the prediction collider of the given cake and of each collider already stacked on
        /// it into this tray. Each copy is offset by the running stack height. The method also
        /// subscribes to stacking and decoration events for every cake involved.
        /// </summary>
        public void CopyCollidersToSelf(Cake cake)
        {
            Vector3 horizontalPosition = Vector3.zero;
            // Every copy uses this same rotation. Because of it, component 2 of the offset vector
            // is the vertical stack height in the tray's frame.
            Vector3 rotation = new Vector3(0f, 90f, 90f);
            cake.StackingComponent.CakeStacked += this.CakeStacked;
            cake.StackingComponent.CakePopped += this.StackingComponent_CakePopped;
            CollisionPredictionController original = cake.PhysicsController.CPController;
            float currentHeight = 0f;
            // The first cake is placed at a zero offset, so it is the base the rest of the stack
            // is measured from.
            MeshCollider predictCoilder = CollisionCheckHelpers.CopyPredictColliderToTarget(original.transform, this.CPController.transform, original.GetComponent<MeshCollider>(), Vector3.zero, rotation);
            // Dictionary.Add throws on a duplicate key, so the cake must not already be mirrored.
            this.cakesColliders.Add(cake, predictCoilder);
            currentHeight += cake.PhysicsController.CurrentMesh.bounds.size.y * predictCoilder.gameObject.transform.localScale.y;
            foreach (KeyValuePair<Cake, MeshCollider> addedPredictCollider in cake.StackingComponent.StackBottomCake.StackingComponent.addedPredictColliders)
            {
                // Height is accumulated after placement, so each stacked collider sits on the top
                // of the previous total. Example: mesh height 2 at scale 0.5 raises the next
                // offset by 1.
                addedPredictCollider.Key.StackingComponent.CakeStacked += this.CakeStacked;
                addedPredictCollider.Key.StackingComponent.CakePopped += this.StackingComponent_CakePopped;
                horizontalPosition[2] = currentHeight;
                predictCoilder = CollisionCheckHelpers.CopyPredictColliderToTarget(null, this.CPController.transform, addedPredictCollider.Value, horizontalPosition, rotation);
                this.cakesColliders.Add(addedPredictCollider.Key, predictCoilder);
                currentHeight += addedPredictCollider.Key.PhysicsController.CurrentMesh.bounds.size.y * addedPredictCollider.Value.gameObject.transform.localScale.y;
            }
            // Subscribes to each cake in the stack and copies any decorations that are already
            // attached.
            foreach (Cake stackCake in cake.StackingComponent.GetWholeStackCakes())
            {
                stackCake.DecorationComponent.Decorations.OnDecorationItemAdded += this.Decorations_OnDecorationItemAdded;
                stackCake.DecorationComponent.Decorations.OnDecorationItemRemoved += this.Decorations_OnDecorationItemRemoved;
                if (stackCake.DecorationComponent.Decorations.AttachedItemsCollection.Count() > 0)
                {
                    foreach (IDecorationItem decorationItem in stackCake.DecorationComponent.Decorations.AttachedItemsCollection)
                    {
                        this.GetDecorationPredictCollider(decorationItem, stackCake, decorationItem.gameObject.transform.localPosition);
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to a decoration added to any cake in the mirrored stack. It relies on
        /// attachedCake being set, and therefore only works between attach and detach.
        /// </summary>
        private void Decorations_OnDecorationItemAdded(IDecorationItem decorationItem)
        {
            float height = 0f;
            foreach (Cake cake in this.attachedCake.StackingComponent.GetWholeStackCakes())
            {
                if (cake.DecorationComponent.Decorations.AttachedItemsCollection.Contains(decorationItem))
                {
                    // Converts the decoration's world position into the owning cake's local frame.
                    // Only the x and z components are kept as the horizontal placement.
                    Vector3 inverseTransformed = cake.gameObject.transform.InverseTransformPoint(decorationItem.gameObject.transform.position.x, decorationItem.gameObject.transform.position.y, decorationItem.gameObject.transform.position.z);
                    // The passed height is ignored, because the stack height is computed later.
                    this.GetDecorationPredictCollider(decorationItem, cake, new Vector3(inverseTransformed.x, height, inverseTransformed.z));
                }
            }
        }

        /// <summary>
        /// Destroys the mirrored collider of a removed decoration, if one exists, and forgets it.
        /// </summary>
        private void Decorations_OnDecorationItemRemoved(IDecorationItem decorationItem)
        {
            if (this.decorationsColliders.ContainsKey(decorationItem))
            {
                UnityEngine.Object.Destroy(this.decorationsColliders[decorationItem].gameObject);
                this.decorationsColliders.Remove(decorationItem);
            }
        }

        /// <summary>
        /// Appends a newly stacked cake, together with any sub-stack it already carries, on top of
        /// the existing copies.
        /// </summary>
        public void CakeStacked(Cake cake)
        {
            Vector3 currentHorizontalPosition = Vector3.zero;
            Vector3 rotation = new Vector3(0f, 90f, 90f);
            CollisionPredictionController original = cake.PhysicsController.CPController;
            float currentHeight = 0f;
            // Sums the scaled heights of every current copy to get the new offset. Example: two
            // cakes with mesh height 1 at scale 1 put the new cake at height 2.
            foreach (KeyValuePair<Cake, MeshCollider> cakesCollider in this.cakesColliders)
            {
                currentHeight += cakesCollider.Key.PhysicsController.CurrentMesh.bounds.size.y * cakesCollider.Value.gameObject.transform.localScale.y;
                currentHorizontalPosition[2] = currentHeight;
            }
            MeshCollider predictCoilder = CollisionCheckHelpers.CopyPredictColliderToTarget(original.transform, this.CPController.transform, original.GetComponent<MeshCollider>(), currentHorizontalPosition, rotation);
            this.cakesColliders.Add(cake, predictCoilder);
            currentHeight += cake.PhysicsController.CurrentMesh.bounds.size.y * predictCoilder.gameObject.transform.localScale.y;
            // Copies the colliders the new cake already holds in its own addedPredictColliders,
            // each at the growing height, and mirrors their decorations.
            foreach (KeyValuePair<Cake, MeshCollider> cakeCollider in cake.StackingComponent.addedPredictColliders)
            {
                currentHorizontalPosition[2] = currentHeight;
                predictCoilder = CollisionCheckHelpers.CopyPredictColliderToTarget(null, this.CPController.transform, cakeCollider.Value, currentHorizontalPosition, rotation);
                this.cakesColliders.Add(cakeCollider.Key, predictCoilder);
                currentHeight += cakeCollider.Key.PhysicsController.CurrentMesh.bounds.size.y * cakeCollider.Value.gameObject.transform.localScale.y;
                this.MirrorDecorations(cakeCollider.Key);
            }
            // Subscribing here means that further stacking on the new cake also reaches this tray.
            cake.StackingComponent.CakeStacked += this.CakeStacked;
            cake.StackingComponent.CakePopped += this.StackingComponent_CakePopped;
            this.MirrorDecorations(cake);
        }

        /// <summary>
        /// Subscribes to a cake's decoration events and copies the decorations it already has.
        /// </summary>
        private void MirrorDecorations(Cake cake)
        {
            cake.DecorationComponent.Decorations.OnDecorationItemAdded += this.Decorations_OnDecorationItemAdded;
            cake.DecorationComponent.Decorations.OnDecorationItemRemoved += this.Decorations_OnDecorationItemRemoved;
            foreach (IDecorationItem decorationItem in cake.DecorationComponent.Decorations.AttachedItemsCollection)
            {
                this.GetDecorationPredictCollider(decorationItem, cake, decorationItem.gameObject.transform.localPosition);
            }
        }

        /// <summary>
        /// Copies a decoration's prediction collider onto the top of the stack. If the decoration
        /// already has a copy, the call does nothing.
        /// </summary>
        public void GetDecorationPredictCollider(IDecorationItem decorationItem, Cake cake, Vector3 horizontalPosition)
        {
            Vector3 rotation = new Vector3(0f, 90f, 90f);
            if (this.decorationsColliders.ContainsKey(decorationItem))
            {
                return;
            }
            // The height is the bottom cake's mesh height plus each added collider's scaled
            // height. Example: a bottom height of 2 and one added cake of height 1 at scale 0.5
            // give 2.5.
            float height = cake.StackingComponent.StackBottomCake.PhysicsController.CurrentMesh.bounds.size.y;
            foreach (KeyValuePair<Cake, MeshCollider> keyValuePair in cake.StackingComponent.StackBottomCake.StackingComponent.addedPredictColliders)
            {
                height += keyValuePair.Key.PhysicsController.CurrentMesh.bounds.size.y * keyValuePair.Value.gameObject.transform.localScale.y;
            }
            // Horizontal x and z become the first two components of the offset and the height
            // becomes the third, to match the shared rotation.
            MeshCollider predictCoilder = CollisionCheckHelpers.CopyPredictColliderToTarget(null, this.CPController.transform, decorationItem.collisionPredictionController.GetComponent<MeshCollider>(), new Vector3(horizontalPosition.x, horizontalPosition.z, height), rotation);
            this.decorationsColliders.Add(decorationItem, predictCoilder);
        }

        /// <summary>
        /// Drops a mirrored cake: it unsubscribes from the cake, removes the copies of its
        /// decorations, then destroys the cake's own copy. Cakes that are not mirrored are ignored.
        /// </summary>
        private void RemovePredictCollider(Cake cake)
        {
            if (this.cakesColliders.ContainsKey(cake))
            {
                cake.StackingComponent.CakeStacked -= this.CakeStacked;
                cake.StackingComponent.CakePopped -= this.StackingComponent_CakePopped;
                cake.DecorationComponent.Decorations.OnDecorationItemAdded -= this.Decorations_OnDecorationItemAdded;
                cake.DecorationComponent.Decorations.OnDecorationItemRemoved -= this.Decorations_OnDecorationItemRemoved;
                foreach (IDecorationItem decorationItem in cake.DecorationComponent.Decorations.AttachedItemsCollection)
                {
                    this.RemovePredictCollider(decorationItem);
                }
                // Unity's Destroy takes effect at the end of the frame, and the entry is removed
                // from the dictionary immediately.
                UnityEngine.Object.Destroy(this.cakesColliders[cake].gameObject);
                this.cakesColliders.Remove(cake);
            }
        }

        private void RemovePredictCollider(IDecorationItem decoration)
        {
            if (this.decorationsColliders.ContainsKey(decoration))
            {
                UnityEngine.Object.Destroy(this.decorationsColliders[decoration].gameObject);
                this.decorationsColliders.Remove(decoration);
            }
        }

        /// <summary>
        /// Runs the tray controller's collision check for a movable at the given transform, against
        /// all mirrored copies, and returns its result.
        /// </summary>
        public bool CheckCollision(IMovable movable, Transform transform)
        {
            this.CPController.CheckCollisions(movable, transform);
            return this.CPController.IsCollision;
        }

        /// <summary>
        /// The parent transform for every copied collider, and the controller that CheckCollision
        /// queries.
        /// </summary>
        [SerializeField]
        private CollisionPredictionController CPController;
        /// <summary>
        /// Maps each mirrored cake to its copied collider. Insertion order sets the running height
        /// that CakeStacked sums.
        /// </summary>
        private Dictionary<Cake, MeshCollider> cakesColliders = new Dictionary<Cake, MeshCollider>();
        /// <summary>
        /// Maps each mirrored decoration to its copied collider, which is what lets repeated copy
        /// requests be skipped.
        /// </summary>
        private Dictionary<IDecorationItem, MeshCollider> decorationsColliders = new Dictionary<IDecorationItem, MeshCollider>();
        /// <summary>
        /// Set on attach and cleared on detach. It is read by the decoration-added handler.
        /// </summary>
        private Cake attachedCake;
    }
}
