/*
 * Base class for switches that registers itself with the kitchen object container on Awake and
 * unregisters on OnDestroy, skipping both when the services or the container are missing.
 * ChangeMode raises OnModeChange with ModeValue. The base ModeValue, TurnOn and TurnOff all throw,
 * so a subclass must override whichever of them it uses.
 */
namespace CS.SwitchSpace
{
    using System;
    using UnityEngine;

    public abstract class SwitchComponent : MonoBehaviour, ISwitch
    {
        [Header("Save data")]
        [SerializeField]
        private int _ID;

        public event Action<float> OnModeChange;

        public int ID { get { return _ID; } }
        protected virtual void Awake()
        {
            Game.KitchenServices?.ObjectContainer?.RegisterObject<SwitchComponent>(this);
        }
        protected virtual void OnDestroy()
        {
            Game.KitchenServices?.ObjectContainer?.UnRegisterObject<SwitchComponent>(this);
        }

        public virtual float ModeValue
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The base version ignores both arguments and only raises the event.
        /// </summary>
        public virtual void ChangeMode(bool next, int customIndex = -1)
        {
            InvokeOnModeChanged(ModeValue);
        }

        protected virtual void InvokeOnModeChanged(float value)
        {
            OnModeChange?.Invoke(value);
        }
        public virtual void TurnOff()
        {
            throw new NotImplementedException();
        }

        public virtual void TurnOn()
        {
            throw new NotImplementedException();
        }
    }
}
