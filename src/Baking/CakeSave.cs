/*
 * Persists a cake: Set copies its bake progress, form-derived sizes, filling, stacking link, layer
 * saves and component saves, and gathers the components' binary saves. On load, AfterLoadMovable
 * lets the base create the cake and applies both saves to it. HandleAfterLoadAll runs later to
 * resolve the stacked cake by global id among the loaded cakes. On the next frame, the bottom cake
 * of a stack copies the predict colliders for the whole stack.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Baking
{
    [Serializable]
    public class CakeSave : DummySave, ILoadActionsHandler
    {
        public float bakePoints;
        public float temperaturePenetration;

        public List<CakeLayerSave> layersSaves;
        public float formDerrivedWidth;
        public float formDerrivedDepth;
        public float formDerrivedMaxHeight;
        public float formDerivedPrefferedTime;
        public int stackedCakeGlobalID;

        // Filling 
        public int FillingProductID;
        public float FillingValueCap;

        public float MaxPortionCount;
        public string Tag;

        public bool interactionEnabled;

        public List<CakeComponentSave> componentsSaves;

        /// <summary>
        /// Set only by AfterLoadMovable, so HandleAfterLoadAll does nothing for a save that was
        /// never loaded.
        /// </summary>
        private Cake CreatedCakeInstance { get; set; }

        public CakeSave() : base()
        {
            layersSaves = new List<CakeLayerSave>();
            componentsSaves = new List<CakeComponentSave>();
        }

        public override IMovable AfterLoadMovable() 
        {
            CreatedCakeInstance = (Cake)base.AfterLoadMovable();
            CreatedCakeInstance.ApplySave(this);
            // binarySave is assigned only when components produced binary data; otherwise the cast
            // passes along whatever value the field holds, possibly null.
            CreatedCakeInstance.ApplyBinarySave((CakeBinarySave)binarySave);
            return CreatedCakeInstance;
        }

        public override MovableSave Set(IMovable movable)
        {
            // The lists are appended to without clearing, so each Set expects a freshly
            // constructed save.
            base.Set(movable);
            Cake cake = (Cake)movable;

            bakePoints = cake.BakePoints;
            temperaturePenetration = cake.TemperaturePenetration;

            formDerrivedMaxHeight = cake.FormDerrivedMaxHeight;
            formDerrivedWidth = cake.BaseAreaCentimetersWidth;
            formDerrivedDepth = cake.BaseAreaCentimetersDepth;
            formDerivedPrefferedTime = cake.FormDerivedPrefferedTime;
            // -1 marks that no cake is stacked on this one, and FindStackedCake checks for it.
            stackedCakeGlobalID = cake.StackingComponent.StackedCake != null ? cake.StackingComponent.StackedCake.GlobalId : -1;

            FillingProductID = cake.FillingProductID;
            FillingValueCap = cake.FillingValue;
            MaxPortionCount = cake.MaxPortionCount;
            Tag = cake.FormDerivedTag;

            interactionEnabled = cake.InteractionEnabled;

            foreach(var layer in cake.Layers.Layers)
            {
                layersSaves.Add(layer.Save());
            }

            foreach(CakeComponent component in cake.CakeComponents)
            {
                componentsSaves.Add(component.Save());
            }

            CakeBinarySave newBinarySave = new CakeBinarySave();
            foreach(CakeComponent component in cake.CakeComponents)
            {
                newBinarySave.cakeComponentBinarySaves.Add(component.BinarySave());
            }
            // With no component binary data, the inherited binarySave field is left as it was.
            if(newBinarySave.cakeComponentBinarySaves.Count > 0)
            {
                this.binarySave = newBinarySave;
            }

            return this;
        }

        /// <summary>
        /// Returns the first component save of type T, or null when none matches.
        /// </summary>
        public T FindComponentSave<T>() where T : class
        {
            foreach(CakeComponentSave cakeComponentSave in componentsSaves)
            {
                if(cakeComponentSave is T searchedComponentSave)
                {
                    return searchedComponentSave;
                }
            }

            return default(T);
        }

        public void HandleAfterLoadAll()
        {
            if(CreatedCakeInstance != null)
            {
                Cake stackedCake = FindStackedCake();
                CreatedCakeInstance.StackingComponent.StackCakeImmediate(stackedCake);
                InvokeCopyPredictCollidersForBottomStacked();
            }
        }

        private Cake FindStackedCake()
        {
            if(stackedCakeGlobalID == -1)
            {
                return null;
            }

            // Yields null when the kitchen services or object container are missing, or when no
            // cake has the saved id.
            return (Game.KitchenServices?.ObjectContainer?.GetObjects<Cake>() ?? new List<Cake>())
                .Find(cake => cake.GlobalId == stackedCakeGlobalID);
        }

        private void InvokeCopyPredictCollidersForBottomStacked()
        {
            // Deferred by one frame; only the stack's bottom cake with a cake stacked on it
            // performs the copy.
            Game.Coroutines.StartWaitForNextFrame(() => {
                if (CreatedCakeInstance == CreatedCakeInstance.StackingComponent.StackBottomCake && 
                    CreatedCakeInstance.StackingComponent.StackedCake != null)
                {
                    CreatedCakeInstance.StackingComponent.CopyWholeStackPredictColliders();
                }
            });
        }

        [Serializable]
        public class CakeComponentBinarySave 
        {
            /// <summary>
            /// The default does nothing; subclasses apply their own binary data to the cake.
            /// </summary>
            public virtual void ApplySaveData(Cake cake)
            {

            }
        }

        [Serializable]
        public class CakeBinarySave : MovableSave.BinarySave
        {
            public List<CakeComponentBinarySave> cakeComponentBinarySaves = new List<CakeComponentBinarySave>();
        }
    }
}
