using System;
using UnityEngine;

namespace Baking
{
    /// <summary>
    /// A part of a cake (stacking, physics, visuals, decoration, input) that the cake owns, initializes
    /// and saves together with itself.
    /// </summary>
    public abstract class CakeComponent : MonoBehaviour
    {
        public Cake OwnerCake { get; private set; }

        public void SetOwnerCake(Cake cake)
        {
            OwnerCake = cake;
        }

        public virtual void Initialize(Cake cake)
        {
            OwnerCake = cake;
        }

        /// <summary>
        /// Runs after the cake has restored its layers and baking parameters from a save.
        /// </summary>
        public virtual void AfterInitialized(Cake cake)
        {
        }

        public virtual void Deinitialize()
        {
        }

        public CakeComponentSave Save()
        {
            return CreateSaveInstance();
        }

        /// <summary>
        /// Components without binary data give null, which the cake skips on load.
        /// </summary>
        public virtual CakeSave.CakeComponentBinarySave BinarySave()
        {
            return null;
        }

        /// <summary>
        /// Subclasses override this so that Save produces their own save type.
        /// </summary>
        protected virtual CakeComponentSave CreateSaveInstance()
        {
            return new CakeComponentSave();
        }
    }

    [Serializable]
    public class CakeComponentSave
    {
        public virtual void ApplySaveData(Cake cake)
        {
        }
    }
}
