using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace RecipesComponentData
{
    /// <summary>
    /// One step of a recipe component: it takes input products and prep work (results of earlier
    /// steps), counts its result products, and describes itself as instruction parts.
    /// </summary>
    public abstract class Action
    {
        public bool IgnoreInDescription;

        public List<ProductPartStats> InputProducts = new List<ProductPartStats>();
        public List<ProductPartStats> InputPrepWork = new List<ProductPartStats>();
        public List<ProductPartStats> ResultProducts = new List<ProductPartStats>();

        [JsonProperty]
        protected List<int> availableProducts = new List<int>();
        [JsonProperty]
        protected List<ProductPartStats> previousPrepwork = new List<ProductPartStats>();

        /// <summary>
        /// Set by the owning component before instructions are built.
        /// </summary>
        [JsonIgnore]
        public List<Action> AllActionsInComponent { get; set; }

        [JsonIgnore]
        public int ThisActionIndex { get; set; }

        /// <summary>
        /// Product ids this step may take; subclasses filter the assigned list by product type.
        /// </summary>
        [JsonIgnore]
        public virtual List<int> AvailableProducts
        {
            get => availableProducts;
            set => availableProducts = value;
        }

        /// <summary>
        /// Results of earlier steps that this step may take as prep work; subclasses filter them.
        /// </summary>
        [JsonIgnore]
        public virtual List<ProductPartStats> PreviousPrepWork
        {
            get => previousPrepwork;
            set => previousPrepwork = value;
        }

        public void SetInput(List<ProductPartStats> products)
        {
            InputProducts = new List<ProductPartStats>(products);
        }

        protected void SetResult(List<ProductPartStats> products)
        {
            ResultProducts = new List<ProductPartStats>();
            foreach (var product in products)
            {
                ResultProducts.Add(product.Clone());
            }
        }

        /// <summary>
        /// Without a process of its own a step passes its inputs and prep work on unchanged.
        /// </summary>
        public virtual void CountResult()
        {
            SetResult(InputProducts.Union(InputPrepWork).ToList());
        }

        /// <summary>
        /// Offers the results of every step before this one as prep work.
        /// </summary>
        public virtual void GetProductsFromPreviousSteps()
        {
            var previousResults = new List<ProductPartStats>();
            if (AllActionsInComponent != null)
            {
                for (int i = 0; i < ThisActionIndex && i < AllActionsInComponent.Count; i++)
                {
                    foreach (var product in AllActionsInComponent[i].ResultProducts)
                    {
                        previousResults.Add(product.Clone());
                    }
                }
            }
            PreviousPrepWork = previousResults;
        }

        public void AddProduct(ProductPartStats product)
        {
            InputProducts.Add(product);
            OnProductAdded();
        }

        protected virtual void OnProductAdded()
        {
        }

        protected virtual void OnProductRemoved(int index)
        {
        }

        /// <summary>
        /// Lists each distinct input product with its weight, then each distinct prep work item.
        /// </summary>
        public virtual List<InstructionPart> GetInstructions()
        {
            var instructions = new List<InstructionPart>();
            var products = InputProducts.DistinctBy(d => d.HashedID).ToList();
            var prepWork = InputPrepWork.DistinctBy(d => d.HashedID).ToList();
            int total = products.Count + prepWork.Count;
            int index = 0;
            foreach (var product in products)
            {
                index++;
                float quantity = InputProducts.Where(d => d.HashedID == product.HashedID).Sum(d => d.quantity);
                instructions.Add(new InstructionPart
                {
                    LocId = string.IsNullOrEmpty(product.CustomNameID) ? "product_" + product.productID : product.CustomNameID,
                    ColorType = TextColor.Orange,
                    Prefix = " ",
                    Suffixes = new[] { " [" + quantity + "g]", index == total ? "." : "," },
                    SuffixesColors = new[] { TextColor.Orange, TextColor.Normal },
                    AddNewLine = true
                });
            }
            foreach (var product in prepWork)
            {
                index++;
                instructions.Add(new InstructionPart
                {
                    LocId = string.IsNullOrEmpty(product.CustomNameID) ? "product_" + product.productID : product.CustomNameID,
                    ColorType = TextColor.Green,
                    Prefix = " ",
                    Suffixes = new[] { index == total ? "." : "," },
                    SuffixesColors = new TextColor[1],
                    AddNewLine = true
                });
            }
            return instructions;
        }

        /// <summary>
        /// A step without a workload of its own adds nothing to the dish's complexity.
        /// </summary>
        public virtual float GetWorkLoad()
        {
            return 0f;
        }

        /// <summary>
        /// Every step takes the flat 8 that the steps add on top of their own work.
        /// </summary>
        public virtual float GetWorkTime(out float freeTime)
        {
            freeTime = 0f;
            return 8f;
        }

        protected virtual void CheckForInconsistencies()
        {
            if (InputProducts == null)
            {
                InputProducts = new List<ProductPartStats>();
            }
            if (InputPrepWork == null)
            {
                InputPrepWork = new List<ProductPartStats>();
            }
            if (ResultProducts == null)
            {
                ResultProducts = new List<ProductPartStats>();
            }
            if (availableProducts == null)
            {
                availableProducts = new List<int>();
            }
            if (previousPrepwork == null)
            {
                previousPrepwork = new List<ProductPartStats>();
            }
        }
    }
}
