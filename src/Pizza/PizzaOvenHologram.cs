/*
 * Shows the oven's placement marker. SetHologram gives the object its own copy of the green
 * hologram material, sets its alpha threshold and hides the marker. TriggerHologram shows or hides
 * the marker, and moves it only when showing it.
 */
using UnityEngine;

namespace Pizza
{
    public class PizzaOvenHologram : MonoBehaviour
    {
        [SerializeField] GameObject hologramObject;

        private string shaderKey = "_AlphaThreshold";
        private float shaderValue = .05f;
        
        private Material greenHologram;

        public void SetHologram() {
            greenHologram = new Material(Game.Configurations.Common.Materials.GreenHologramMaterial);
            greenHologram.SetFloat(shaderKey, shaderValue);
            hologramObject.GetComponent<MeshRenderer>().material = greenHologram;
            TriggerHologram(false, Vector3.zero);
        }

        public void TriggerHologram(bool state, Vector3 position) {
            hologramObject.SetActive(state);

            if (state == true) {
                hologramObject.transform.position = position;
            }
        }
    }
}
