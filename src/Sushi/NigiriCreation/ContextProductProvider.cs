/*
 * Hands out product parts for one product id, either by reusing parts that already exist or by
 * buying and spawning a new one from a spawner Product. The existing parts sit in a private copy
 * that works as a stack for Peek and Pop, while Find and Remove can reach any element. Creating a
 * part charges the player first and delivers the new part through a callback once it has stopped
 * moving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS;
using LanleTix;
using WI;

namespace Sushi.NigiriCreation {
    public class ContextProductProvider {
        public int ProductId { get; }
        public Product Spawner { get; }

        public IReadOnlyList<ProductPart> ExistingParts => existingParts;

        private readonly List<ProductPart> existingParts =
            new List<ProductPart>();

        public ContextProductProvider(int productId, List<ProductPart> existingParts, Product spawner) {
            ProductId = productId;
            // The list is copied, so later changes to the caller's list do not reach this
            // provider.
            this.existingParts.AddRange(existingParts);
            Spawner = spawner;
        }

        public bool CanGetOrCreateInstance() {
            return HasExistingInstance() || CanCreateInstance();
        }

        public bool HasExistingInstance() {
            return existingParts.Count > 0;
        }

        public ProductPart PeekExistingInstance() {
            // Last() throws on an empty list, so call HasExistingInstance first;
            // PopExistingInstance has the same requirement.
            return existingParts.Last();
        }

        public ProductPart PopExistingInstance() {
            ProductPart result = existingParts.Last();
            existingParts.RemoveAt(existingParts.Count - 1);
            return result;
        }

        public ProductPart GetFirstOrDefault(Predicate<ProductPart> predicate) {
            return existingParts.Find(predicate);
        }

        public bool RemoveExistingInstance(ProductPart productPart) {
            return existingParts.Remove(productPart);
        }

        public bool CanCreateInstance() {
            // Cost must be strictly below cash, so a cost of 5 with cash of 5 gives false.
            return Spawner != null && Spawner.Cost < PlayerStats.Me.Cash;
        }

        public void CreateInstance(Action<ProductPart> createdCallback) {
            PlayerStats.Me.ChangeCash(-PresentationUtils.GetPrice(Spawner), PlayerStats.CashType.PRODUCTS);
            ProductsTransformation.ProductTransformator.TryCreateObject(
                ProductsTransformation.ObjectType.Product,
                Spawner.ID, Spawner.transform.position, Spawner.transform.rotation,
                clickable => {
                    var productPart = clickable.GetComponent<ProductPart>();
                    // The callback waits until IsMoving is false, so callers get the part only
                    // after it has settled.
                    Game.Coroutines.StartWaitForPredicate(
                        () => !productPart.IsMoving, () => { createdCallback?.Invoke(productPart); });
                });
        }
    }
}
