/*
 * Tracks the decoration products on one pizza. AddDecorationProduct sends products that are still
 * moving (outside loading) to a waiting list. HandleMovingProducts polls that list each frame,
 * destroying pieces that leave the pizza area or drop too low and attaching pieces that stop.
 * Attached products are reparented, tagged with the pizza id and announced through events.
 * Displaceable ones are either displaced at once or queued for a batch coroutine that waits until
 * their mesh is ready. The component also offers footprint checks, grouping by ID and heat
 * distribution to toppings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pizza.Saves;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    public class PizzaIngredientsComponent : MonoBehaviour, IPizzaComponent
    {
        [SerializeField]
        protected float maxDistanceOfObjects;
        [SerializeField]
        private float maxIngredientHeight = 0.05f;
        [SerializeField]
        private float maxDistanceFromCenterForLadle;
        [SerializeField]
        private PizzaIngredientsCoveringController ingredientsCoveringController;
        [SerializeField]
        private float checkBoundsOfObjectTreshold = 0.01f;

        private List<IPizzaDecorationProduct> attachedProducts = new List<IPizzaDecorationProduct>();
        private List<IPizzaDecorationDisplaceableProduct> displaceableProducts = new List<IPizzaDecorationDisplaceableProduct>();
        private List<IPizzaDecorationProduct> movingProducts = new List<IPizzaDecorationProduct>();
        /// <summary>
        /// Callbacks for products still in flight. They fire when the product lands and are dropped
        /// without firing if it is destroyed.
        /// </summary>
        private Dictionary<IPizzaDecorationProduct, Action> movingProductActions = new Dictionary<IPizzaDecorationProduct, Action>();

        public event Action<IPizzaDecorationProduct> OnDecorationProductAdded;
        public event Action<IPizzaDecorationProduct> OnDecorationProductRemoved;


        private PizzaBase OwnerPizza { get; set; }

        public int FirstToppingToBakeIndex { get; set; }

        public float PizzaSizeClampDistance => maxDistanceFromCenterForLadle;

        public float MaxIngredientHeight => maxIngredientHeight;

        private bool AddingToppings { get; set; }

        private bool IsHandlingMovingProducts { get; set; }

        public IReadOnlyList<IPizzaDecorationProduct> AttachedProducts => attachedProducts;

        public IReadOnlyList<IPizzaDecorationDisplaceableProduct> DisplaceableProducts => displaceableProducts;
        public PizzaSauceStats PizzaSauceStats { get; private set; }

        public PizzaIngredientsCoveringController IngredientsCoveringController => ingredientsCoveringController;

        /// <summary>
        /// Products keep their attach order within each ID list. No attached products gives an
        /// empty dictionary.
        /// </summary>
        public Dictionary<int, List<IPizzaDecorationProduct>> GroupProductsByID()
        {
            Dictionary<int, List<IPizzaDecorationProduct>> groupedProducts = new Dictionary<int, List<IPizzaDecorationProduct>>();
            foreach (IPizzaDecorationProduct product in AttachedProducts)
            {
                int id = product.ProductID;
                if (!groupedProducts.ContainsKey(id))
                    groupedProducts.Add(id, new List<IPizzaDecorationProduct>());

                groupedProducts[id].Add(product);
            }

            return groupedProducts;
        }

        public void SetPizzaSauceStats(PizzaSauceStats pizzaSauceStats)
        {
            PizzaSauceStats = pizzaSauceStats;
        }

        public void SetOwnerPizza(PizzaBase pizzaBase)
        {
            OwnerPizza = pizzaBase;
            
        }

        public void AddDecorationProduct(IPizzaDecorationProduct decorationProduct, Action onProductAdded = null)
        {
            // Duplicates are ignored, including products still waiting to land.
            if (attachedProducts.Contains(decorationProduct) || movingProducts.Contains(decorationProduct))
                return;

            //For Ingredients that exist during spawn in the pan, instead of being added from the player

            if (!OwnerPizza.IsBeingLoaded && decorationProduct.IsMoving)
            {
                AddMovingProduct(decorationProduct, onProductAdded);
                return;
            }
            attachedProducts.Add(decorationProduct);
            decorationProduct.ProductGameObject.transform.SetParent(transform, true);
            decorationProduct.SetAttachedToPizza(OwnerPizza.GlobalId);
            onProductAdded?.Invoke();
            OnDecorationProductAdded?.Invoke(decorationProduct);
            // Loaded products skip mesh displacement.
            if (OwnerPizza.IsBeingLoaded)
                return;

            var displaceable = decorationProduct as IPizzaDecorationDisplaceableProduct;
            if(displaceable == null)
                return;
            // Grated products always go through the batch, even when ready, and the batch collects
            // them on its next frame.
            if (displaceable.ProductType != PizzaDecorationProductType.Grated &&
                displaceable.MeshDisplacementReady)
            {
                Game.Coroutines.StartCoroutine(
                    OwnerPizza.DisplaceProductMesh(
                        new List<IPizzaDecorationProduct>()
                        {
                            displaceable
                        }, false)
                );
            }
            else
            {
                this.displaceableProducts.Add(displaceable);
                // Only one batch runs at a time, and later additions join the running batch.
                if (!AddingToppings)
                {
                    StartCoroutine(HandleToppingsBatch());
                }
            }
        }

        /// <summary>
        /// Only attached products are destroyed here. A product still in flight is unaffected.
        /// </summary>
        public void RemoveDecorationProduct(IPizzaDecorationProduct decorationProduct)
        {
            if (attachedProducts.Remove(decorationProduct))
            {
                Destroy(decorationProduct.ProductGameObject);
                OnDecorationProductRemoved?.Invoke(decorationProduct);
            }
        }

        /// <summary>
        /// Tests four corners of the object's XZ footprint against the pizza circle, ignoring
        /// height. Example: centred extents of 0.1 by 0.1 and radius 0.12 put the corners about
        /// 0.141 away, so it fails.
        /// </summary>
        public bool CheckPositionOfObject(Bounds objectBounds, Vector3 position)
        {
            Vector3 extents = objectBounds.extents;
            Vector3 first = position - new Vector3(extents.x, 0, -extents.z);
            Vector3 second = position - extents;
            Vector3 third = position + extents;
            Vector3 fourth = position + new Vector3(extents.x, 0, -extents.z);

            bool pos1 = PositionInPizzaArea(first);
            bool pos2 = PositionInPizzaArea(second);
            bool pos3 = PositionInPizzaArea(third);
            bool pos4 = PositionInPizzaArea(fourth);

            return pos1 && pos2 && pos3 && pos4;
        }

        /// <summary>
        /// The bounds' lowest point must sit above the pizza origin plus the threshold, 0.01 by
        /// default.
        /// </summary>
        public bool CheckBoundsOfObject(Bounds bounds)
        {
            return bounds.min.y > OwnerPizza.transform.position.y + checkBoundsOfObjectTreshold;
        }

        /// <summary>
        /// Only stops movement. A running HandleMovingProducts then attaches the stopped products
        /// on its next pass.
        /// </summary>
        public void StopAllMovingProducts()
        {
            movingProducts.ForEach(element => element.StopMoving());
        }

        private bool PositionInPizzaArea(Vector3 position)
        {
            return Vector3.Distance(transform.position, position.With(y: transform.position.y)) <=
                   maxDistanceOfObjects;
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.DrawLine(transform.position, transform.position + (transform.right * maxDistanceOfObjects));
        }

        /// <summary>
        /// Only attached products take heat, never ones still in flight.
        /// </summary>
        public void AddHeatToProductParts(float heatValue, GoodnesType goodnessType)
        {
            foreach (IPizzaDecorationProduct product in attachedProducts)
            {
                product.TakeHeat(goodnessType, heatValue);
            }
        }

        /// <summary>
        /// Yields at least one frame per pass and runs until every queued product is ready, so one
        /// product that never becomes ready keeps the batch open. Everything collected is then
        /// displaced in a single call.
        /// </summary>
        private IEnumerator HandleToppingsBatch()
        {
            AddingToppings = true;
            List<IPizzaDecorationProduct> newProductsOnPizza = new List<IPizzaDecorationProduct>();
            while (displaceableProducts.Count > 0)
            {
                yield return null;
                displaceableProducts.RemoveAll(element => element == null);

                for (int i = 0; i < displaceableProducts.Count; i++)
                {
                    if (displaceableProducts[i].MeshDisplacementReady)
                    {
                        newProductsOnPizza.Add(displaceableProducts[i]);
                        // Stepping i back keeps the element that shifted into slot i from being
                        // skipped.
                        displaceableProducts.RemoveAt(i);
                        i--;
                    }
                }
            }
            AddingToppings = false;

            // Started on the shared Game.Coroutines runner instead of this component.
            Game.Coroutines.StartCoroutine(OwnerPizza.DisplaceProductMesh(newProductsOnPizza, false));
            
        }

        private void AddMovingProduct(IPizzaDecorationProduct decorationProduct, Action afterOnPizzaPlace)
        {
            movingProducts.Add(decorationProduct);
            if(afterOnPizzaPlace != null)
                movingProductActions.Add(decorationProduct, afterOnPizzaPlace);
            if (!IsHandlingMovingProducts)
            {
                StartCoroutine(HandleMovingProducts());
            }
        }

        /// <summary>
        /// Walks the list backwards because entries are removed mid-loop. A moving product outside
        /// the area or too low is destroyed, and a stopped product is attached. Ends when nothing
        /// is waiting.
        /// </summary>
        private IEnumerator HandleMovingProducts()
        {
            IsHandlingMovingProducts = true;
            
            while (movingProducts.Count > 0)
            {
                for (int i = movingProducts.Count - 1; i >= 0; i--)
                {
                    var product = movingProducts[i];
                    if (product.IsMoving)
                    {
                        if (!CheckPositionOfObject(product.MainCollider.bounds, product.MainCollider.transform.position) ||
                            !CheckBoundsOfObject(product.MainCollider.bounds))
                        {
                            DestroyInvalidMovingProduct(product);
                            continue;
                        }
                    }
                    if (!product.IsMoving)
                    {
                        AddLandedMovingProduct(product);
                    }
                }
                yield return null;
            }

            IsHandlingMovingProducts = false;
        }

        /// <summary>
        /// No removal event is raised and the stored callback never fires.
        /// </summary>
        private void DestroyInvalidMovingProduct(IPizzaDecorationProduct product)
        {
            movingProducts.Remove(product);
            movingProductActions.Remove(product);
            Destroy(product.ProductGameObject);
        }

        /// <summary>
        /// The product is removed from the waiting list first, because otherwise
        /// AddDecorationProduct's duplicate check would reject it. Since it is no longer moving, it
        /// attaches directly. `act` stays null when no callback was stored.
        /// </summary>
        private void AddLandedMovingProduct(IPizzaDecorationProduct product)
        {
            movingProducts.Remove(product);
            movingProductActions.TryGetValue(product, out Action act); 
            movingProductActions.Remove(product);
            AddDecorationProduct(product, act);
        }

        public PizzaComponentSave Save()
        {
            return new PizzaIngredientsComponentSave(this);
        }
    }

}
