/*
 * Shows the dough machine's state on six lamps for debugging. Every frame, each lamp is tinted its
 * own color when the machine's state contains that lamp's flag, and reset to white otherwise.
 * Combined states therefore light several lamps at once, e.g. Idle | Blocked lights the cyan and
 * red lamps.
 */
using UnityEngine;

namespace Pizza
{
    [RequireComponent(typeof(PizzaDoughMachine))]
    public class PizzaDoughMachineDebug : MonoBehaviour
    {
        private const string MATERIAL_COLOR_PROPERTY_NAME = "_Color";

        [SerializeField] private MeshRenderer idleControlLampRenderer;
        [SerializeField] private MeshRenderer blockedControlLampRenderer;
        [SerializeField] private MeshRenderer unblockedControlLampRenderer;
        [SerializeField] private MeshRenderer mixingControlLampRenderer;
        [SerializeField] private MeshRenderer dividingControlLampRenderer;
        [SerializeField] private MeshRenderer cleaningControlLampRenderer;

        /// <summary>
        /// Fetched in Start; RequireComponent keeps a PizzaDoughMachine on the same object.
        /// </summary>
        private PizzaDoughMachine pizzaDoughMachine;

        private void Start()
        {
            pizzaDoughMachine = GetComponent<PizzaDoughMachine>();
        }

        private void Update()
        {
            SetDebugData(PizzaDoughMachineState.Idle, idleControlLampRenderer, Color.cyan);
            SetDebugData(PizzaDoughMachineState.Blocked, blockedControlLampRenderer, Color.red);
            SetDebugData(PizzaDoughMachineState.Unblocked, unblockedControlLampRenderer, Color.green);
            SetDebugData(PizzaDoughMachineState.Mixing, mixingControlLampRenderer, Color.yellow);
            SetDebugData(PizzaDoughMachineState.Dividing, dividingControlLampRenderer, Color.blue);
            SetDebugData(PizzaDoughMachineState.Cleaning, cleaningControlLampRenderer, Color.magenta);
        }

        private void SetDebugData(PizzaDoughMachineState pizzaDoughMachineState, MeshRenderer controlLampRenderer,
            Color color)
        {
            // HasFlag tests a single bit, so the lamp reacts to its flag inside any combination,
            // not only to an exact state.
            if (pizzaDoughMachine.MachineState.HasFlag(pizzaDoughMachineState))
            {
                // Unassigned lamps are skipped. Reading material gives each renderer its own
                // material instance, so lamps do not share a tint.
                if (controlLampRenderer != null)
                    controlLampRenderer.material.SetColor(MATERIAL_COLOR_PROPERTY_NAME, color);
            }
            else
            {
                controlLampRenderer?.material.SetColor(MATERIAL_COLOR_PROPERTY_NAME, Color.white);
            }
        }
    }
}
