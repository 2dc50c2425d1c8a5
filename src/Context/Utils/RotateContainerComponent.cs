/*
 * Gives the RotateStand strategy to cakes stacked on a container that carries this component. Each
 * instance listens to the strategy controller's before-update event from Start until OnDestroy
 * and, when the destination is a cake, follows the cake's stack down to its bottom cake and the
 * container that cake is attached to.
 */
namespace Context.Utils
{
    using UnityEngine;

    [RequireComponent(typeof(ContextObjectData))]
    public class RotateContainerComponent : MonoBehaviour, InjectStrategyComponent
    {
        [SerializeField] private Transform objectRotate;

        /// <summary>
        /// Falls back to this object's own transform when no rotation target is assigned.
        /// </summary>
        public Transform ObjectRotate => objectRotate && objectRotate != null ? objectRotate : transform;

        private void Start()
        {
            LanleTix.Singleton<ContextStrategyController>.Me.OnBeforeUpdateStrategies += OnBeforeUpdateStrategiesExecute;

        }
        
        private void OnBeforeUpdateStrategiesExecute(ContextObjectData src, ContextObjectData dest)
        {
            InjectStrategy(src, dest);
        }
        
        public void InjectStrategy(ContextObjectData src, ContextObjectData dest)
        {
            if (dest.Type != ContextObjectsTypes.Cake) return;

            var cake = dest.GetComponent<Baking.Cake>();
            if ((cake?.StackingComponent.StackBottomCake?.AttachedMovable as Container)?.GetComponent<RotateContainerComponent>() == null) return;

            LanleTix.Singleton<ContextStrategyController>.Me.InjectStrategy<RotateStand>(src, dest);
        }
        
        private void OnDestroy()
        {
            LanleTix.Singleton<ContextStrategyController>.Me.OnBeforeUpdateStrategies -= OnBeforeUpdateStrategiesExecute;

        }
    }
}
