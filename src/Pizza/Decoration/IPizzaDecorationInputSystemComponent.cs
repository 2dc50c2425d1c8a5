/*
 * Input system component for pizza decoration. It declares which PizzaDecorationInputSystemType
 * values it serves, is initialised from a provider, is triggered on or off with a camera position,
 * is stepped per update, and is killed when done.
 */
using System;
using UnityEngine;

namespace Pizza.Decoration {
    public interface IPizzaDecorationInputSystemComponent
    {
        event Action<bool> Triggered;
        bool CanUpdate { get; }
        bool IsTriggered { get; }
        bool IsValidForSystemType(PizzaDecorationInputSystemType systemType);

        void Trigger(bool active, Vector3 cameraPosition);
        /// <summary>
        /// Each step returns a float computed for the given provider.
        /// </summary>
        float StepUpdate(IPizzaDecorationInputProvider provider);
        void InitFromProvider(IPizzaDecorationInputProvider provider);
        void Kill();
    }
}
