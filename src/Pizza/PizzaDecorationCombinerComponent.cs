/*
 * Merges the meshes of a pizza's decoration products into one mesh per product kind when
 * decorating ends, and undoes the merge when decorating starts again. Start hooks the flow
 * manager's start and end events, and SetOwnerPizza hooks the pizza's loaded event so a loaded
 * pizza is merged as well. Flow_DecorationEnded groups the attached products, clones one product
 * per group as a carrier, merges the group's meshes into the carrier and hides the originals. It
 * records each merge in `combined`, which Flow_DecorationStarted and OnDestroy later tear down.
 * ReturnOriginalMeshes and CombineMeshes only forward to those two handlers.
 */
using System.Collections.Generic;
using System.Linq;
using Pizza.Saves;
using UnityEngine;

namespace Pizza
{
    public class PizzaDecorationCombinerComponent : MonoBehaviour, IPizzaComponent
    {
        /// <summary>
        /// True while at least one merge record exists. It turns false once Flow_DecorationStarted
        /// clears the list, and it stays false after a merge on a pizza with no attached products.
        /// </summary>
        public bool MeshesCombined
        {
            get { return combined.Count > 0; }
        }

        /// <summary>
        /// One merge record. `combined` is the cloned carrier holding the merged mesh, `origin` is
        /// the group's key product whose heat is forwarded to the carrier, and `originals` are the
        /// products whose renderers were hidden.
        /// </summary>
        public class CombinedDecorationProduct
        {
            public IPizzaDecorationProduct combined = null;
            public IPizzaDecorationProduct origin = null;
            public List<IPizzaDecorationProduct> originals = new List<IPizzaDecorationProduct>();
        }

        /// <summary>
        /// Holds no data and applies nothing. After a load, the merged state is rebuilt by
        /// Owner_PizzaLoaded running the merge again, not restored from the save.
        /// </summary>
        [System.Serializable]
        public class PizzaDecorationCombinerComponentSave : PizzaComponentSave
        {
            public PizzaDecorationCombinerComponentSave()
            {
            }

            public PizzaDecorationCombinerComponentSave(PizzaDecorationCombinerComponent owner)
            {
            }

            public override void ApplySaveData(PizzaBase pizza)
            {
            }
        }

        private PizzaBase owner;
        /// <summary>
        /// Each entry owns a runtime Mesh that must be destroyed explicitly, either here in
        /// Flow_DecorationStarted or in OnDestroy.
        /// </summary>
        private List<CombinedDecorationProduct> combined = new List<CombinedDecorationProduct>();

        /// <summary>
        /// The null-conditional chain means that if the services or container are missing, nothing
        /// is subscribed and merging only happens through the public methods or the loaded event.
        /// </summary>
        void Start()
        {
            Decoration.PizzaDecorationFlowManager manager =
                Game.KitchenServices?.ObjectContainer?.GetObject<Decoration.PizzaDecorationFlowManager>();
            if (manager != null)
            {
                manager.DecorationEnded += Flow_DecorationEnded;
                manager.DecorationStarted += Flow_DecorationStarted;
            }
        }


        /// <summary>
        /// Only the runtime meshes are destroyed here, because Unity does not free a Mesh together
        /// with its GameObject.
        /// </summary>
        void OnDestroy()
        {
            if (Game.KitchenServices?.ObjectContainer != null)
            {
                Decoration.PizzaDecorationFlowManager manager =
                    Game.KitchenServices.ObjectContainer.GetObject<Decoration.PizzaDecorationFlowManager>();
                if (manager != null)
                {
                    manager.DecorationEnded -= Flow_DecorationEnded;
                    manager.DecorationStarted -= Flow_DecorationStarted;
                }
            }

            if (owner != null)
            {
                owner.PizzaLoaded -= Owner_PizzaLoaded;
            }

            foreach (CombinedDecorationProduct comb in combined)
            {
                DestroyImmediate(comb.combined.MainMeshRenderer.GetComponent<MeshFilter>().sharedMesh);
            }
        }

        /// <summary>
        /// Ignores other pizzas. The heat forwarding is unhooked before the carrier is destroyed,
        /// so the origin no longer calls into it. Each original gets back its recorded
        /// MainMeshRendererEnabled state rather than a plain true. Clearing the list makes a second
        /// call do nothing.
        /// </summary>
        void Flow_DecorationStarted(PizzaBase pizza)
        {
            if (pizza == owner)
            {
                foreach (CombinedDecorationProduct comb in combined)
                {
                    comb.origin.HeatTaken -= comb.combined.TakeHeat;
                    DestroyImmediate(comb.combined.MainMeshRenderer.GetComponent<MeshFilter>().sharedMesh);
                    DestroyImmediate(comb.combined.ProductGameObject);
                    comb.originals.ForEach(o =>
                    {
                        o.MainMeshRenderer.enabled = o.MainMeshRendererEnabled;
                    });
                }

                combined.Clear();
            }
        }

        void Flow_DecorationEnded(PizzaBase pizza)
        {
            if (pizza == owner)
            {
                Dictionary<IPizzaDecorationProduct, List<IPizzaDecorationProduct>> dict =
                    new Dictionary<IPizzaDecorationProduct, List<IPizzaDecorationProduct>>();
                foreach (IPizzaDecorationProduct product in pizza.PizzaIngredientsComponent.AttachedProducts)
                {
                    // Products match when they have the same ProductID and exactly equal baking
                    // goodness. The first product seen becomes the key. Example: three products
                    // with ID 5 and goodness 0.2, 0.2 and 0.7 give two groups, [p1, p2] and [p3].
                    if (!dict.Any(p => p.Key.ProductID == product.ProductID &&
                                       p.Key.GetThermalGoodness(GoodnesType.ThermalBaking) ==
                                       product.GetThermalGoodness(GoodnesType.ThermalBaking)))
                    {
                        dict.Add(product, new List<IPizzaDecorationProduct>());
                    }

                    // This lookup runs after the add above, so it always finds a key for the
                    // product.
                    var kvpAdd = dict.FirstOrDefault(p => p.Key.ProductID == product.ProductID &&
                                                          p.Key.GetThermalGoodness(GoodnesType.ThermalBaking) ==
                                                          product.GetThermalGoodness(GoodnesType.ThermalBaking));

                    dict[kvpAdd.Key].Add(product);
                }


                foreach (KeyValuePair<IPizzaDecorationProduct, List<IPizzaDecorationProduct>> kvp in dict)
                {
                    // Spawn all products
                    IPizzaDecorationProduct originProduct = kvp.Key;

                    // The clone sits under the same parent as the key product, with its local
                    // transform reset. The merged vertices are expressed in this component's local
                    // space (see the transform below).
                    GameObject product = Instantiate(originProduct.ProductGameObject,
                        originProduct.ProductGameObject.transform.parent);
                    product.transform.localPosition = Vector3.zero;
                    product.transform.localRotation = Quaternion.identity;
                    product.transform.localScale = Vector3.one;
                    IPizzaDecorationProduct combProduct = product.GetComponent<IPizzaDecorationProduct>();
                    // The collider and any rigidbody are stripped, so the carrier is only a
                    // visual.
                    DestroyImmediate(combProduct.MainCollider);
                    if (combProduct is PizzaDecorationProductBase pdpb && pdpb.SelfRigidbody != null)
                    {
                        DestroyImmediate(pdpb.SelfRigidbody);
                    }

                    // Cheese carriers report melting so OnMeltingBegan can hide the cheese pieces.
                    if (combProduct is PizzaDecorationCheeseProduct pdcp)
                    {
                        pdcp.MeltingBegan += OnMeltingBegan;
                    }

                    // Heat applied to the origin product is mirrored onto the carrier until
                    // Flow_DecorationStarted unhooks it.
                    originProduct.HeatTaken += combProduct.TakeHeat;
                    combProduct.SetAfterCombine(originProduct);

                    var filter = combProduct.MainMeshRenderer.GetComponent<MeshFilter>();
                    List<CombineInstance> combine = new List<CombineInstance>();
                    foreach (IPizzaDecorationProduct p in kvp.Value)
                    {
                        var c = new CombineInstance();
                        var filt = p.MainMeshRenderer.GetComponent<MeshFilter>();
                        c.mesh = filt.sharedMesh;
                        // Moves each piece from its own world placement into this component's
                        // local space before merging.
                        c.transform = (transform.worldToLocalMatrix) * filt.transform.localToWorldMatrix;
                        combine.Add(c);
                        p.MainMeshRenderer.enabled = false;
                    }

                    // A new Mesh keeps the merge from overwriting the mesh the clone shares with
                    // the original. UInt32 indices let a merge exceed 65535 vertices.
                    filter.mesh = new Mesh();
                    filter.sharedMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                    filter.mesh.CombineMeshes(combine.ToArray());
                    combined.Add(new CombinedDecorationProduct()
                    {
                        combined = combProduct, origin = originProduct, originals = kvp.Value.ToList()
                    });
                }
            }
        }

        /// <summary>
        /// Acts only while the owner pizza occupies an oven spot, matched by GlobalId. It then
        /// hides every active cheese product on the pizza and lowers the spot trigger's registered
        /// count once per product hidden. It unsubscribes only in that case, so outside the oven it
        /// keeps listening.
        /// </summary>
        private void OnMeltingBegan(IPizzaDecorationCheeseProduct target)
        {
            PizzaOvenFlowManager flowManager = Game.KitchenServices?.ObjectContainer?.GetObject<PizzaOvenStand>()
                ?.PizzaOvenFlowManager;
            if (flowManager != null && flowManager.PizzaSpots.Any(x => x.CurrentPizza?.GlobalId == owner.GlobalId))
            {
                PizzaOvenSpot spot = owner.OwnerSpawnPoint as PizzaOvenSpot;
                foreach (IPizzaDecorationProduct product in owner.PizzaIngredientsComponent.AttachedProducts)
                {
                    if (product.ProductGameObject.activeSelf && product is PizzaDecorationCheeseProduct)
                    {
                        product.ProductGameObject.SetActive(false);
                        spot?.PizzaOvenTrigger.DecreaseRegisteredObjectsCount();
                    }
                }


                target.MeltingBegan -= OnMeltingBegan;
            }
        }

        public PizzaComponentSave Save()
        {
            return new PizzaDecorationCombinerComponentSave(this);
        }

        /// <summary>
        /// The loaded subscription made here is removed in OnDestroy.
        /// </summary>
        public void SetOwnerPizza(PizzaBase pizzaBase)
        {
            owner = pizzaBase;
            owner.PizzaLoaded += Owner_PizzaLoaded;
        }

        void Owner_PizzaLoaded()
        {
            Flow_DecorationEnded(owner);
        }

        public void ReturnOriginalMeshes(PizzaBase pizzaBase)
        {
            Flow_DecorationStarted(pizzaBase);
        }

        public void CombineMeshes(PizzaBase pizzaBase)
        {
            Flow_DecorationEnded(pizzaBase);
        }
    }
}
