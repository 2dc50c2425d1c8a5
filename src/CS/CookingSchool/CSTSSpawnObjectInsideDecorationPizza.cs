/*
 * Setup element that, for each decoration spot currently holding a pizza, instantiates the
 * template matching that pizza's size as a child of the pizza. Templates come from a serialized
 * list of size-to-prefab pairs, and a size with no entry gets nothing. Every instance is
 * remembered and destroyed when this component is disabled, so applying again before a disable
 * adds further copies.
 */
using System;
using System.Collections.Generic;
using Pizza;
using Pizza.Decoration;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CS.CookingSchool
{
    public class CSTSSpawnObjectInsideDecorationPizza : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        [SerializeField]
        private List<ObjectData> objectDataCollection;

        /// <summary>
        /// Holds the spawned instances so that OnDisable can destroy them; the list is emptied
        /// after each teardown.
        /// </summary>
        private List<GameObject> CreatedObjectInstances { get; set; } = new List<GameObject>();
        
        [ContextMenu("Apply")]
        public void Apply()
        {
            var decorationFlowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaDecorationFlowManager>();
            if (decorationFlowManager == null)
            {
                return;
            }

            foreach (PizzaDecorationSpot spot in decorationFlowManager.DecorationSpots)
            {
                if (spot.CurrentPizza != null && spot.CurrentPizza != null)
                {
                    GameObject targetTemplate = this.FindObjectForPizzaSize(spot.CurrentPizza.PizzaSize);
                    if (targetTemplate != null)
                    {
                        var instance = Object.Instantiate(targetTemplate, Vector3.zero, Quaternion.identity, spot.CurrentPizza.transform);
                        // Zeroing the local position and rotation after parenting puts the
                        // instance at the pizza's origin, whatever world values were passed to
                        // Instantiate.
                        instance.transform.localPosition = Vector3.zero;
                        instance.transform.localRotation = Quaternion.identity;
                        CreatedObjectInstances.Add(instance);
                    }
                }
            }
        }

        protected virtual void OnDisable()
        {
            CreatedObjectInstances.ForEach(element => Destroy(element.gameObject));
            CreatedObjectInstances.Clear();
        }

        private GameObject FindObjectForPizzaSize(PizzaSize pizzaSize)
        {
            // The first matching entry wins when a size appears more than once; when nothing
            // matches the result is null and Apply skips that spot.
            return this.objectDataCollection.Find(element => element.PizzaSize == pizzaSize)?.ObjectTemplate ?? null;
        }
        
        [Serializable]
        private class ObjectData
        {
            [SerializeField]
            private PizzaSize pizzaSize;
            [SerializeField]
            private GameObject objectTemplate;

            public PizzaSize PizzaSize => this.pizzaSize;
            public GameObject ObjectTemplate => this.objectTemplate;
        }
    }
}
