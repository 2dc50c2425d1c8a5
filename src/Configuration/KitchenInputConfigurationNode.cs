/*
 * Stores kitchen input tuning values on a configuration asset: a clickable layer mask, a hover
 * range and its step, and a throw force rate and bounds. Values are read through getters and are
 * neither clamped nor compared here, so a minimum above the maximum is stored as entered.
 */
using UnityEngine;


namespace Configuration
{
    [CreateAssetMenu(menuName = "Configuration/Kitchen Input Configuration Node", fileName = "KitchenInputConfigurationNode.asset")]
    public class KitchenInputConfigurationNode : ScriptableObjectConfigurationNode
    {
        [SerializeField]
        private LayerMask clickableLayer;

        [SerializeField]
        private float maxHoverRange;

        [SerializeField]
        private float hoverRangeStep;

        [SerializeField] 
        private float throwForceAddSpeed;

        [SerializeField]
        private float throwForceMin = 0.0f;

        [SerializeField]
        private float throwForceMax;

        public LayerMask ClickableLayer => clickableLayer;
        public float MaxHoverRange => maxHoverRange;
        public float HoverRangeStep => hoverRangeStep;
        public float ThrowForceAddSpeed => throwForceAddSpeed;
        public float ThrowForceMin => throwForceMin;
        public float ThrowForceMax => throwForceMax;
    }
}
