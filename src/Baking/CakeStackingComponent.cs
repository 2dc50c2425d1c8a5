/*
 * Tracks a cake's place in a stack as a two-way chain, with StackedCake pointing up and
 * CakeIsStackedOn pointing down, and runs stacking and popping. A stack request made on any cake
 * is forwarded to the top cake. The top cake checks the rules, moves the new cake to a spawn point
 * chosen by its top covering, links both cakes and parents the new one under itself. Pop requests
 * are forwarded to the cake just under the top. CakeStacked and CakePopped let the physics
 * component integrate or release colliders, a baking service is notified of each change, and the
 * bottom cake keeps prediction mesh collider copies for the cakes above it.
 */
using System;
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Runtime.CompilerServices;
using LanleTix;

namespace Baking
{
    public class CakeStackingComponent : CakeComponent
    {
        /// <summary>
        /// Entries are added to the stack bottom's dictionary, keyed by the cake above whose
        /// prediction collider was copied; NonSerialized keeps this public field out of Unity
        /// serialization.
        /// </summary>
        [NonSerialized] public Dictionary<Cake, MeshCollider> addedPredictColliders = new Dictionary<Cake, MeshCollider>();
        [SerializeField] private bool allowStackingCakes;
        /// <summary>
        /// An empty name plays nothing, as PlaySound checks.
        /// </summary>
        [SerializeField] private string cakeStackSound = "CakePhysics";
        [SerializeField] private string cakePopStackSound = "CakePhysics";
        /// <summary>
        /// Matched against the owner's top covering type; the first entry also serves as the
        /// fallback.
        /// </summary>
        [SerializeField] private List<StackSpawnPointSetup> stackSpawnPointSetups = new List<StackSpawnPointSetup>();


        [System.Serializable]
        private class StackSpawnPointSetup
        {
            [SerializeField] private CakeCoveringType topCoveringType;
            [SerializeField] private SpawnPoint stackSpawnPoint;

            public CakeCoveringType TopCoveringType => topCoveringType;
            public SpawnPoint StackSpawnPoint => stackSpawnPoint;
        }
        
        public event Action<Cake> CakeStacked;
        public event Action<Cake> CakePopped;

        public bool CanInteractWithStackingItem => !IsInStackProcess;
        public bool StackBlockedByItem { get; set; }
        
        public bool IsInStackProcess { get; private set; }
        public Cake StackedCake { get; private set; }
        public Cake CakeIsStackedOn { get; private set; }
        
        /// <summary>
        /// Recurses up through StackedCake until it reaches a cake with nothing on it, so a lone
        /// cake is its own top and bottom. Example: for A under B under C, A asks B, B asks C, and
        /// C returns itself.
        /// </summary>
        public Cake StackTopCake => StackedCake?.StackingComponent.StackTopCake ?? OwnerCake ;
        public Cake StackBottomCake => CakeIsStackedOn?.StackingComponent.StackBottomCake ?? OwnerCake ;

        public override void AfterInitialized(Cake cake)
        {
            base.Initialize(cake);
        }

        public bool CanStackCake(Cake cake, bool checkDecorationPhase = true)
        {
            // Stacking is always judged at the top cake; the recursive call passes the flag on.
            if (StackTopCake != OwnerCake)
            {
                return StackTopCake.StackingComponent.CanStackCake(cake, checkDecorationPhase);
            }
            
            // A blocking context on either this cake's spawn point or the bottom cake's spawn
            // point refuses the stack.
            if(OwnerCake.OwnerSpawnPoint != null && OwnerCake.OwnerSpawnPoint.BlockContext) return false;
            
            if(StackBottomCake.OwnerSpawnPoint != null && StackBottomCake.OwnerSpawnPoint.BlockContext) return false;

            if (IsInStackProcess || !allowStackingCakes || cake == null ||
                StackedCake != null || GetStackSpawnPoint() == null ||
                StackBlockedByItem || OwnerCake.DecorationComponent.HasAdditionalObjects)
            {
                return false;
            }
            
            // The new cake must fit within this cake's base in both directions; for example, a
            // 20×20 cake on an 18×25 base is rejected because 20 > 18.
            if (cake.BaseAreaCentimetersWidth > OwnerCake.BaseAreaCentimetersWidth ||
                cake.BaseAreaCentimetersDepth > OwnerCake.BaseAreaCentimetersDepth)
            {
                return false;
            }
                
            // The phase enum is compared by its integer value; phases above 32 refuse stacking
            // unless the caller passes false, as StackCakeImmediate does.
            if (checkDecorationPhase && (int) OwnerCake.DecorationPhase > 32) 
            {
                return false;
            }
            
            return true;
        }
        
        public void StackCake(Cake cake)
        {
            // Validation runs here, before forwarding, and again on the top cake.
            if (!CanStackCake(cake))
            {
                return;
            }

            if (StackTopCake != OwnerCake)
            {
                StackTopCake.StackingComponent.StackCake(cake);
                return;
            }
            
            SpawnPoint stackSpawnPoint = GetStackSpawnPoint();

            // While set, this flag makes CanStackCake, CanPopCake and CanInteractWithStackingItem
            // refuse until the move ends or fails.
            IsInStackProcess = true;
            
            // Linking, parenting, events and collider copies all wait for the move's completion
            // callback; the failure callback only resets the flag, so the cake is not left locked.
            Singleton<ActionsManager>.Me.Move(cake, stackSpawnPoint, () =>
            {
                StackedCake = cake;
                cake.StackingComponent.CakeIsStackedOn = OwnerCake;

                MovableBackup cakeMovableBackup = cake.GetComponent<MovableBackup>();
                // The position is snapped and the owner's rotation copied before parenting, so the
                // cake sits exactly at the spawn point wherever the move ended.
                cake.transform.position = stackSpawnPoint.WhereTo.position;
                cake.transform.eulerAngles = OwnerCake.transform.eulerAngles;
                if (cakeMovableBackup != null)
                {
                    cake.GetComponent<MovableBackup>()?.Attach(OwnerCake.transform);
                }
                else
                {
                    cake.transform.SetParent(OwnerCake.transform);
                }
                
                IsInStackProcess = false;
                PlaySound(cakeStackSound);
                // Fires after both links are set, so the physics handler can follow
                // CakeIsStackedOn down to the bottom.
                CakeStacked?.Invoke(cake);
                Game.Services.GetService<BakingService>().CakeEvents.NotifyCakeStackChanged(OwnerCake);
                // The new cake's prediction collider is copied to the bottom first; then the
                // prediction copies the new cake held as a former bottom are destroyed.
                CopyPredictCollissionColliderToStack(cake);
                cake.StackingComponent.ClearColliders();
            }, () =>
            {
                IsInStackProcess = false;
            }, -1f);
        }

        /// <summary>
        /// The copy goes onto the bottom cake's prediction controller, raised by the bottom mesh
        /// height plus each existing copy's mesh height times its y scale. Example: a bottom mesh
        /// 10 high and one copy of an 8-high mesh at scale 0.5 give an offset of 14.
        /// </summary>
        private void CopyPredictCollissionColliderToStack(Cake cake)
        {
            MovablePhysics cakeMovablePhysics = cake.PhysicsController;
            MovablePhysics bottomCakeMovablePhysics = StackBottomCake.PhysicsController;
            if (cakeMovablePhysics != null && cakeMovablePhysics.CPController != null &&
                bottomCakeMovablePhysics != null && bottomCakeMovablePhysics.CPController != null)
            {
                CollisionPredictionController cakeCPController = cake.PhysicsController.CPController;
                CollisionPredictionController bottomCakeCPController = StackBottomCake.PhysicsController.CPController;
                if (cakeCPController != null &&
                    bottomCakeCPController != null)
                {
                    float sumHeight = StackBottomCake.PhysicsController.CurrentMesh.bounds.size.y;
                    foreach (KeyValuePair<Cake,MeshCollider> key in StackBottomCake.StackingComponent.addedPredictColliders)
                    {
                        sumHeight += key.Key.PhysicsController.CurrentMesh.bounds.size.y * key.Value.gameObject.transform.localScale.y;
                    }
                    Vector3 additionalOffsetToHeight = new Vector3(0f,sumHeight,0f);
                    MeshCollider addedMeshCollider = CollisionCheckHelpers.CopyPredictColliderToTarget(cakeCPController.transform,
                        bottomCakeCPController.transform,cakeCPController.GetComponent<MeshCollider>(),additionalOffsetToHeight);
                    StackBottomCake.StackingComponent.addedPredictColliders.Add(cake, addedMeshCollider);

                    if (cake.DecorationComponent.Decorations.AttachedItemsCollection.Count() > 0)
                    {
                        foreach (IDecorationItem decorationItem in cake.DecorationComponent.Decorations.AttachedItemsCollection)
                        {
                            // Each decoration on the stacked cake gets a prediction collider on
                            // the bottom cake at its local position.
                            DecorationSetPlaceStrategy.GetDecorationPredictCollider(decorationItem, StackBottomCake, 
                                decorationItem.gameObject.transform.localPosition);
                        }
                    }
                }
                
            }
        }


        /// <summary>
        /// Skips the decoration phase check and the animated move: the cake is registered to the
        /// spawn point and placed directly. No prediction colliders are copied here;
        /// CopyWholeStackPredictColliders can build them for a finished stack.
        /// </summary>
        public void StackCakeImmediate(Cake cake)
        {
            if (!CanStackCake(cake, false))
            {
                return;
            }

            if (StackTopCake != OwnerCake)
            {
                // Forwards to StackCakeImmediate on the top cake.
                StackTopCake.StackingComponent.StackCakeImmediate(cake);
                return;
            }
            
            SpawnPoint stackSpawnPoint = GetStackSpawnPoint();
            cake.RegisterToSpawnPoint(stackSpawnPoint);
            cake.transform.position = stackSpawnPoint.transform.position;
            
            StackedCake = cake;
            cake.StackingComponent.CakeIsStackedOn = OwnerCake;
            cake.GetComponent<MovableBackup>()?.Attach(OwnerCake.transform);
            CakeStacked?.Invoke(cake);
            Game.Services.GetService<BakingService>().CakeEvents.NotifyCakeStackChanged(OwnerCake);
        }
        /// <summary>
        /// Walks indices from the end so entries can be removed during the loop without a live
        /// enumerator.
        /// </summary>
        public void ClearColliders()
        {
            for (int i=addedPredictColliders.Count - 1; i>=0; i--)
            {
                KeyValuePair<Cake,MeshCollider> pair = addedPredictColliders.ElementAt(i);
                addedPredictColliders.Remove(pair.Key);
                Destroy(pair.Value.gameObject);
            }
        }

        /// <summary>
        /// Skip(1) drops this cake, which GetWholeStackCakes lists first; when called on the
        /// bottom, the rest are the cakes above it in order. Only the top cake's decorations get
        /// prediction colliders here.
        /// </summary>
        public void CopyWholeStackPredictColliders()
        {
            foreach (Cake cake in GetWholeStackCakes().Skip(1))
            {
                CopyPredictCollissionColliderToStack(cake);
            }

            foreach (IDecorationItem decorationItem in StackTopCake.DecorationComponent.Decorations.AttachedItemsCollection)
            {
                DecorationSetPlaceStrategy.GetDecorationPredictCollider(decorationItem, StackBottomCake,
                    decorationItem.gameObject.transform.localPosition);
            }
        }

        public bool CanPopCake()
        {
            // Popping needs a cake on top of this one, no running stack process and no pick lock.
            return !IsInStackProcess && StackedCake != null && !Singleton<ActionsManager>.Me.PickIsLocked;
        }
        
        public void PopCake()
        {
            if (!CanPopCake())
            {
                return;
            }
            
            // Only the top cake is ever popped, by the cake directly under it. Example: for A–B–C,
            // A.PopCake forwards to B, which pops C.
            if (StackTopCake.StackingComponent.CakeIsStackedOn != OwnerCake)
            {
                StackTopCake.StackingComponent.CakeIsStackedOn.StackingComponent.PopCake();
                return;
            }

            IsInStackProcess = true;

            MovableBackup tempCakeMovableBackup = StackedCake.GetComponent<MovableBackup>();
            if (tempCakeMovableBackup != null)
            {
                tempCakeMovableBackup.Detach();
            }
            else
            {
                StackedCake.transform.SetParent(null);
            }
            
            // Cached because StackedCake is set to null before the event and the pick.
            Cake stackedCakeCache = StackedCake;

            if (StackBottomCake.StackingComponent.addedPredictColliders.ContainsKey(StackedCake))
            {
                MeshCollider meshCollider = StackBottomCake.StackingComponent.addedPredictColliders[StackedCake];
                StackBottomCake.StackingComponent.addedPredictColliders.Remove(StackedCake);
                Destroy(meshCollider.gameObject);
                
                // StackedCake is still set at this point, so StackTopCake here is the cake being
                // popped, and its decorations lose their prediction colliders.
                foreach (IDecorationItem decorationItem in StackTopCake.DecorationComponent.Decorations.AttachedItemsCollection)
                {
                    StackBottomCake.DecorationComponent.Decorations.DetachPridictCollisionCollider(decorationItem);
                }
            }

            // Both links are cleared before CakePopped fires, so handlers already see the shorter
            // stack.
            StackedCake.StackingComponent.CakeIsStackedOn = null;
            StackedCake = null;

            CakePopped?.Invoke(stackedCakeCache);
            Game.Services.GetService<BakingService>().CakeEvents.NotifyCakeStackChanged(OwnerCake);

            PlaySound(cakePopStackSound);

            // The flag stays set until the pick's end callback, so no new stack or pop can start
            // while the cake is being picked up.
            Singleton<ActionsManager>.Me.Pick(stackedCakeCache, new OnMoveEndCallback(() =>
            {
                IsInStackProcess = false;
                stackedCakeCache.HideOutline();
            }));
        }
        
        /// <summary>
        /// Walks down to the bottom, then counts up to the top; three stacked cakes give 3, and a
        /// lone cake gives 1.
        /// </summary>
        public int GetStackSize()
        {
            Cake tempCake = OwnerCake;
            
            while (tempCake.StackingComponent.CakeIsStackedOn != null)
            {
                tempCake = tempCake.StackingComponent.CakeIsStackedOn;
            }

            int result = 1;
            
            while (tempCake != StackTopCake)
            {
                tempCake = tempCake.StackingComponent.StackedCake;
                result++;
            }
            
            return result;
        }

        /// <summary>
        /// Starts from this cake's renderer bounds and places each cake above directly on the
        /// current box's top, ignoring its real position. Example: center y 0 and extent 1, then a
        /// cake with extent 0.5, centered at 1.5, gives a box from -1 to 2. Decoration collider
        /// copies of each upper cake are stacked above the new top; this cake's own decorations are
        /// not added.
        /// </summary>
        public Bounds CurrentStackBounds()
        {
            var cakesUp = GetAllCakesUpDirection();
            var bounds = new Bounds(cakesUp[0].PhysicsController.CurrentRenderer.bounds.center,cakesUp[0].PhysicsController.CurrentRenderer.bounds.size);
            
            for (int i = 1; i < cakesUp.Count; i++)
            {
                var center = bounds.center;
                center.y += bounds.extents.y + cakesUp[i].PhysicsController.CurrentRenderer.bounds.extents.y;
                var tempBound = new Bounds(center, cakesUp[i].PhysicsController.CurrentRenderer.bounds.size);
                bounds.Encapsulate(tempBound);

                center = bounds.center;
                center.y += bounds.extents.y;
                
                foreach (IDecorationItem decoration in cakesUp[i].DecorationComponent.Decorations.AttachedItemsCollection)
                {
                    foreach (var collider in decoration.ColliderCopies)
                    {
                        var size = collider.bounds.size;
                        var newCenter = center;
                        newCenter.y += collider.bounds.extents.y;
                        bounds.Encapsulate(new Bounds(newCenter, size));
                    }
                }
            }
            
            return bounds;
        }
        
        /// <summary>
        /// Lists this cake, then the cakes below it going down, then the cakes above it going up,
        /// so the list runs bottom to top only when called on the bottom cake. The checks against
        /// OwnerCake end a walk that loops back to this cake.
        /// </summary>
        public List<Cake> GetWholeStackCakes()
        {
            List<Cake> result = new List<Cake>();
            result.Add(OwnerCake);
            for (Cake cake = CakeIsStackedOn; cake != null && cake!=OwnerCake; cake = cake.StackingComponent.CakeIsStackedOn)
            {
                result.Add(cake);
            }

            for (Cake cake = StackedCake; cake != null && cake!=OwnerCake; cake = cake.StackingComponent.StackedCake)
            {
                result.Add(cake);
            }
            
            return result;
        }
        
        /// <summary>
        /// This cake first, followed by each cake above it in upward order.
        /// </summary>
        public List<Cake> GetAllCakesUpDirection()
        {
            List<Cake> result = new List<Cake>();
            result.Add(OwnerCake);
            for (Cake cake = StackedCake; cake != null && cake!=OwnerCake; cake = cake.StackingComponent.StackedCake)
            {
                result.Add(cake);
            }

            return result;
        }
        
        public SpawnPoint GetStackSpawnPoint()
        {
            // With no covering definition, the type stays None and is matched like any other type.
            CakeCoveringType topCoveringType = CakeCoveringType.None;
            
            if (OwnerCake.DecorationComponent.TopCovering.CakeCoveringDefinitionInstance != null)
            {
                topCoveringType = OwnerCake.DecorationComponent.TopCovering.CakeCoveringDefinitionInstance.CakeCoveringType;
            }
            
            foreach (StackSpawnPointSetup ssps in stackSpawnPointSetups)
            {
                if (ssps.TopCoveringType == topCoveringType)
                {
                    return ssps.StackSpawnPoint;
                }
            }

            // Null is returned only when no setups are configured, which makes CanStackCake
            // refuse.
            if (stackSpawnPointSetups.Count > 0)
            {
                return stackSpawnPointSetups[0].StackSpawnPoint;
            }
            
            return null;
        }

        private void PlaySound(string soundName)
        {
            if (!string.IsNullOrEmpty(soundName))
            {
                // Plays the sound in 3D at this component's transform.
                MasterAudio.PlaySound3DAtTransformAndForget(soundName, transform);
            }
        }
    }
}
