/*
 * Describes a pizza order: the accepted doughs and sauces, fixed ingredient IDs, ingredient
 * category masks, size flags, draw weights per tier and rewards per size. CreateOrder turns a
 * template and the player's known content into a concrete PizzaOrder by random picks. Check and
 * its helpers decide whether known content can satisfy the template. Doughs and sauces pass if a
 * known recipe is accepted, where an empty list accepts any. Fixed IDs must all be known. Category
 * masks are solved by a backtracking search that shares per-ID counts with the fixed IDs under a
 * cap on copies of one ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    [Serializable]
    public class PizzaOrderTemplate
    {
        public static List<string> productCategoriesContents = new List<string>() { "pizza" };
        /// <summary>
        /// Separates group names inside one category mask, so a mask "a:b" is read as the two
        /// groups "a" and "b".
        /// </summary>
        public static char productCategoryMaskSplitter = ':';

        [SerializeField]
        private int orderID;

        [SerializeField]
        private List<int> acceptableDoughRecipes = new List<int>();

        [SerializeField]
        private List<int> acceptableSauceRecipes = new List<int>();

        /// <summary>
        /// Each ID here is required as given and may appear more than once.
        /// </summary>
        [SerializeField]
        private List<int> ingredientsByID = new List<int>();

        /// <summary>
        /// Each mask adds one more ingredient, chosen from the products of any of its groups.
        /// </summary>
        [SerializeField]
        private List<string> ingredientsCategoriesMasks = new List<string>();

        /// <summary>
        /// Holds a combination of size flags; each set flag is a size the order may be made in.
        /// </summary>
        [SerializeField]
        [EnumFlag]
        private PizzaSize wantedPizzaSize;

        /// <summary>
        /// Key is a tier and Value a draw weight; an empty list makes IsAvailableAtTier true for
        /// every tier.
        /// </summary>
        [SerializeField]
        private List<PossibilityWeightPerTier> availableAtTiers = new List<PossibilityWeightPerTier>();

        /// <summary>
        /// Key is a set of size flags; GetReward uses the first entry whose key contains the
        /// requested size.
        /// </summary>
        [SerializeField]
        private List<AwardPerPizzaSize> awardPerPizzaSize = new List<AwardPerPizzaSize>();

        /// <summary>
        /// When set, CreateOrder uses sauce -1 instead of picking one; CreateOrderTemplate leaves
        /// it false, so CreateCopy sets it afterwards.
        /// </summary>
        [SerializeField]
        private bool noSauceAcceptable;

        [SerializeField]
        private bool isRecipeDrawable = true;

        public int OrderID { get { return orderID; } }
        /// <summary>
        /// For example, orderID 12 gives "order_12".
        /// </summary>
        public string LocalizationId { get { return "order_" + orderID; } }
        public bool IsRecipeDrawable { get { return isRecipeDrawable; } }

        /// <summary>
        /// Returns the list itself typed as read-only, so changes made by the Override methods show
        /// through.
        /// </summary>
        public IReadOnlyList<int> IngredientsIDs { get { return ingredientsByID; } }

        public IReadOnlyList<int> AcceptableDoughRecipes { get { return acceptableDoughRecipes; } }
        public IReadOnlyList<int> AcceptableSauceRecipes { get { return acceptableSauceRecipes; } }

        public IReadOnlyList<string> IngredientsCategoriesMasks { get { return ingredientsCategoriesMasks; } }

        public void OverridePizzaSize(PizzaSize pizzaSize)
        {
            wantedPizzaSize = pizzaSize;
        }

        /// <summary>
        /// Leaves exactly one accepted sauce, so CreateOrder and CheckSauce can then match only
        /// that ID.
        /// </summary>
        public void OverridePizzaSauceRecipe(int sauceRecipeID)
        {
            acceptableSauceRecipes.Clear();
            acceptableSauceRecipes.Add(sauceRecipeID);
        }

        public void OverridePizzaDoughRecipe(int doughRecipeID)
        {
            acceptableDoughRecipes.Clear();
            acceptableDoughRecipes.Add(doughRecipeID);
        }

        /// <summary>
        /// Lists are stored through GetCopy, and tier and award entries are re-added one by one
        /// through CopyObject into the new template's own lists; noSauceAcceptable is not a
        /// parameter and stays false.
        /// </summary>
        public static PizzaOrderTemplate CreateOrderTemplate(int orderId, PizzaSize sizes, List<int> doughs, List<int> sauces,
            List<PossibilityWeightPerTier> availableAtTiers, List<int> ingredientsByIDs, List<string> ingredientsByCategory,
            List<AwardPerPizzaSize> awardPerPizzaSize, bool isRecipeDrawable)
        {
            PizzaOrderTemplate res = new PizzaOrderTemplate();

            res.orderID = orderId;
            res.wantedPizzaSize = sizes;

            res.acceptableDoughRecipes = doughs.GetCopy();
            res.acceptableSauceRecipes = sauces.GetCopy();

            res.ingredientsByID = ingredientsByIDs.GetCopy();
            res.ingredientsCategoriesMasks = ingredientsByCategory.GetCopy();

            res.isRecipeDrawable = isRecipeDrawable;

            foreach (var item in availableAtTiers)
            {
                res.availableAtTiers.Add(item.CopyObject());
            }

            foreach (var item in awardPerPizzaSize)
            {
                res.awardPerPizzaSize.Add(item.CopyObject());
            }

            return res;
        }

        /// <summary>
        /// The size flag is picked at random from those set, and dough and sauce are picked from
        /// known recipes narrowed by the template. Fixed IDs come next, then one product per mask,
        /// followed by the reward for the size and a slice count.
        /// </summary>
        public static PizzaOrder CreateOrder(PizzaOrderTemplate template, List<int> knownDoughRecipes, List<int> knownSauceRecipes, List<int> knownIngredients, List<ProductsCategory> categories, int globalId)
        {
            //choose the right size
            List<PizzaSize> availableSizes = new List<PizzaSize>();
            foreach (PizzaSize item in Enum.GetValues(typeof(PizzaSize)))
            {
                if (template.IncludesPizzaSize(item))
                {
                    availableSizes.Add(item);
                }
            }
            PizzaSize wantedPizzaSize = availableSizes.RandomElement();

            //choose the right doughs
            int chosenDough = 0;
            // An empty acceptable list means any known dough; otherwise only doughs that are both
            // known and accepted are candidates.
            if (template.acceptableDoughRecipes.Count == 0)
            {
                chosenDough = knownDoughRecipes.RandomElement();
            }
            else
            {
                chosenDough = knownDoughRecipes.Intersect(template.acceptableDoughRecipes).RandomElement();
            }

            //choose the right sauce
            int chosenSauce = 0;
            if (!template.noSauceAcceptable)
            {
                if (template.acceptableSauceRecipes.Count == 0)
                {
                    chosenSauce = knownSauceRecipes.RandomElement();
                }
                else
                {
                    chosenSauce = knownSauceRecipes.Intersect(template.acceptableSauceRecipes).RandomElement();
                }
            }
            else
            {
                // -1 marks an order that comes without sauce.
                chosenSauce = -1;
            }

            //choose ingredients
            List<int> choosenIngredients = template.ingredientsByID.ToList();

            //fill mask ingredients
            foreach (string categoryMask in template.ingredientsCategoriesMasks)
            {
                // Returns the known products that belong to any group of the mask, each once.
                List<int> curCategoryKnownIngredientsIDs = template.GetKnownProductsByCategories(categoryMask, knownIngredients, categories);
                curCategoryKnownIngredientsIDs = curCategoryKnownIngredientsIDs.Distinct().ToList();
                //remove same product ids (2 or more occurence)
                foreach (int id in choosenIngredients)
                {
                    // An ID already chosen twice or more, counting picks from earlier masks, is
                    // dropped from the candidates so this mask cannot add a third copy; fixed IDs
                    // [5,5] remove 5, fixed IDs [5] do not.
                    if (choosenIngredients.Count(i => i == id) >= 2)
                    {
                        curCategoryKnownIngredientsIDs.Remove(id);
                    }
                }

                // When the mask matches no known product, or every candidate was dropped, this
                // mask adds nothing to the order.
                if (curCategoryKnownIngredientsIDs.Count > 0)
                    choosenIngredients.Add(curCategoryKnownIngredientsIDs.RandomElement());
            }

            //how many slices?
            PizzaSizeConstants pizzaSizeConfig = Game.Configurations.Pizza.Constants.PizzaOrdersConstants.GetPizzaSizeConfig(wantedPizzaSize);

            // The slice count is a random entry of the size's PossibleSlicesCount, or 4 when no
            // config exists for that size.
            return new PizzaOrder(template.orderID, globalId, wantedPizzaSize, chosenDough, chosenSauce,
                choosenIngredients, template.GetReward(wantedPizzaSize), pizzaSizeConfig != null ? pizzaSizeConfig.PossibleSlicesCount.RandomElement() : 4);
        }

        /// <summary>
        /// Copies through CreateOrderTemplate, then carries over noSauceAcceptable, which that
        /// factory does not take.
        /// </summary>
        public PizzaOrderTemplate CreateCopy()
        {
            PizzaOrderTemplate copy = CreateOrderTemplate(orderID, wantedPizzaSize, acceptableDoughRecipes, acceptableSauceRecipes, availableAtTiers,
                ingredientsByID, ingredientsCategoriesMasks, awardPerPizzaSize, IsRecipeDrawable);
            copy.noSauceAcceptable = noSauceAcceptable;
            return copy;
        }

        /// <summary>
        /// Returns the weight of the highest tier not above playerTier; entries {1:0.2, 3:0.5,
        /// 5:0.9} with playerTier 4 give 0.5, and a playerTier below every entry gives 0.
        /// </summary>
        public float GetDrawProbability(int playerTier)
        {
            //pick from all the possibility data the ones available in player's tier
            List<PossibilityWeightPerTier> avPosDatas = availableAtTiers.FindAll(data => data.Key <= playerTier);

            //if such data is found
            if (avPosDatas != null && avPosDatas.Count > 0)
            {
                //choose the highest of them (the biggest possibility) 
                int keyWithBiggestValue = avPosDatas.Max(data => data.Key);
                //return it
                return avPosDatas.Find(data => data.Key == keyWithBiggestValue).Value;
            }

            return 0;
        }

        /// <summary>
        /// Needs an exact tier match, unlike GetDrawProbability, which also accepts lower tiers.
        /// </summary>
        public bool IsAvailableAtTier(int tier)
        {
            return availableAtTiers.Count == 0 || availableAtTiers.Any(data => data.Key == tier);
        }

        /// <summary>
        /// Returns -1 when the template has no tier entries.
        /// </summary>
        public int GetLowestTier()
        {
            if (availableAtTiers.Count != 0)
                return availableAtTiers.Min(t => t.Key);
            return -1;
        }

        /// <summary>
        /// Counts each mask as one ingredient, since CreateOrder adds at most one product per mask.
        /// </summary>
        public int GetIngredientsCount()
        {
            return ingredientsByID.Count + ingredientsCategoriesMasks.Count;
        }

        public bool IncludesPizzaSize(PizzaSize size)
        {
            return wantedPizzaSize.HasFlag(size);
        }

        /// <summary>
        /// Returns 0 when the size is not among the wanted flags or when no award entry covers it.
        /// </summary>
        public float GetReward(PizzaSize pizzaSize)
        {
            if (IncludesPizzaSize(pizzaSize))
            {
                AwardPerPizzaSize awardWithSize = awardPerPizzaSize.Find(data => data.Key.HasFlag(pizzaSize));
                if (awardWithSize != null)
                {
                    return awardWithSize.Value;
                }
            }
            return 0;
        }

        /// <summary>
        /// All three checks always run, so every out flag is set even when an earlier check fails.
        /// </summary>
        public bool Check(List<int> knownDoughRecipes, List<int> knownSauceRecipes, List<int> knownIngredientsIDs, List<ProductsCategory> knownProductCategories, int maxNumberOfSameIngredients,
            out bool sauce, out bool dough, out bool ingredients)
        {
            sauce = CheckSauce(knownSauceRecipes);
            dough = CheckDough(knownDoughRecipes);
            ingredients = CheckIngredients(knownIngredientsIDs, knownProductCategories, maxNumberOfSameIngredients);

            return sauce && dough && ingredients;
        }

        /// <summary>
        /// With an empty acceptable list this passes whenever any sauce is known; with no known
        /// recipes Any yields false.
        /// </summary>
        public bool CheckSauce(List<int> knownRecipes)
        {
            return knownRecipes.Any(r => CheckIfListContainsElement(acceptableSauceRecipes, r));
        }

        public bool CheckDough(List<int> knownRecipes)
        {
            return knownRecipes.Any(r => CheckIfListContainsElement(acceptableDoughRecipes, r));
        }

        /// <summary>
        /// An empty list stands for "anything accepted".
        /// </summary>
        private bool CheckIfListContainsElement(List<int> list, int element)
        {
            if (list.Count == 0)
                return true;
            return list.Contains(element);
        }

        /// <summary>
        /// Fixed IDs are checked first; their per-ID counts become the starting point of the
        /// category search, so masks share the same cap.
        /// </summary>
        public bool CheckIngredients(List<int> knownIngredientsIDs, List<ProductsCategory> knownProductCategories, int maxNumberOfSameIngredients)
        {
            if (!CheckIngredientsIDs(knownIngredientsIDs, out Dictionary<int, int> IngredientsNumbers, maxNumberOfSameIngredients))
                return false;
            if (!CheckCategoriesIngredients(knownIngredientsIDs, IngredientsNumbers, knownProductCategories, maxNumberOfSameIngredients))
                return false;

            return true;
        }

        /// <summary>
        /// Fails at the first fixed ID that is not known. Each fixed ID adds to its count, and the
        /// count stops at maxNumberOfSameIngredients without failing the check.
        /// </summary>
        private bool CheckIngredientsIDs(List<int> ingredientsList, out Dictionary<int, int> IngredientsNumbers, int maxNumberOfSameIngredients)
        {
            bool res = true;
            IngredientsNumbers = new Dictionary<int, int>();

            foreach (var item in ingredientsByID)
            {
                if (!ingredientsList.Contains(item))
                {
                    return false;
                }
                TryAddIngredientNumber(IngredientsNumbers, item, maxNumberOfSameIngredients);
            }

            return res;
        }

        /// <summary>
        /// Maps each mask index to its matching known products and returns false at the first mask
        /// with none, leaving the map partly filled.
        /// </summary>
        private bool CheckCategoriesHaveAtLeaseOneIngredient(List<int> knownIngredients, Dictionary<int, int> ingredientsIDsNumbers, List<ProductsCategory> knownCategories,
            out Dictionary<int, List<int>> ingredientsAvailableByCategoriesIndex)
        {
            ingredientsAvailableByCategoriesIndex = new Dictionary<int, List<int>>();

            for (int i = 0; i < ingredientsCategoriesMasks.Count; i++)
            {
                List<int> availableProducts = GetKnownProductsByCategories(ingredientsCategoriesMasks[i], knownIngredients, knownCategories);
                if (availableProducts.Count > 0)
                {
                    ingredientsAvailableByCategoriesIndex.Add(i, availableProducts);
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// With no masks there is nothing to solve. Otherwise a mask with no candidates fails at
        /// once, before the depth-first search starts at mask 0.
        /// </summary>
        private bool CheckCategoriesIngredients(List<int> knownIngredients, Dictionary<int, int> ingredientsIDsNumbers, List<ProductsCategory> knownCategories, int maxNumberOfSameIDs)
        {
            if (ingredientsCategoriesMasks.Count == 0)
            {
                return true;
            }
            //check if each category has at least one ingredient
            if (!CheckCategoriesHaveAtLeaseOneIngredient(knownIngredients, ingredientsIDsNumbers, knownCategories, out Dictionary<int, List<int>> ingredientsAvailableByCategoriesIndex))
            {
                return false;
            }

            return CheckCategory(0, knownIngredients, ingredientsIDsNumbers, knownCategories, maxNumberOfSameIDs, ingredientsAvailableByCategoriesIndex);
        }

        /// <summary>
        /// Tries each candidate for this mask that fits under the cap and recurses to the next
        /// mask, undoing the count on failure. For example, with cap 1, fixed [5], A={5,7} and
        /// B={7}: 5 is refused, 7 is taken for A, B refuses 7, and the result is false.
        /// </summary>
        private bool CheckCategory(int categoryIndex, List<int> knownIngredients, Dictionary<int, int> ingredientsIDsNumbers, List<ProductsCategory> knownCategories, int maxNumberOfSameIDs,
            Dictionary<int, List<int>> ingredientsAvailableByCategoriesIndex)
        {
            bool res = false;

            // Past the last mask every mask has been given a product, so this branch succeeds.
            if (ingredientsCategoriesMasks.Count <= categoryIndex)
                return true;

            if (ingredientsAvailableByCategoriesIndex.TryGetValue(categoryIndex, out List<int> ingredientsAvailableByCategory))
            {
                // Works on a copy so trial increments never leak into the caller's counts while
                // its sibling candidates are tried.
                Dictionary<int, int> curCategoryIngredients = new Dictionary<int, int>(ingredientsIDsNumbers);
                for (int i = 0; i < ingredientsAvailableByCategory.Count; i++)
                {
                    int ingredientID = ingredientsAvailableByCategory[i];
                    bool ingredientAdded = false;
                    if (TryAddIngredientNumber(curCategoryIngredients, ingredientID, maxNumberOfSameIDs))
                    {
                        ingredientAdded = true;
                        res = CheckCategory(categoryIndex + 1, knownIngredients, curCategoryIngredients, knownCategories, maxNumberOfSameIDs, ingredientsAvailableByCategoriesIndex);
                    }
                    if (res)
                        break;
                    else if (ingredientAdded)
                    {
                        // Undoes the trial increment, removing the key at zero so the counts match
                        // their state before the attempt.
                        if (curCategoryIngredients.ContainsKey(ingredientID))
                        {
                            curCategoryIngredients[ingredientID] -= 1;
                            if (curCategoryIngredients[ingredientID] <= 0)
                            {
                                curCategoryIngredients.Remove(ingredientID);
                            }
                        }
                    }
                }

            }

            return res;
        }

        /// <summary>
        /// A group named "all" returns every known ingredient without duplicates and stops the
        /// loop. When knownIngredients is null, "all" is looked up as an ordinary group and named
        /// groups are not filtered by what is known.
        /// </summary>
        private List<int> GetKnownProductsByCategories(string categoryMask, List<int> knownIngredients, List<ProductsCategory> categories)
        {
            List<int> knownProductsByCategory = new List<int>();

            foreach (var categoryName in ParseIngredientsCategory(categoryMask))
            {
                if (categoryName == "all" && knownIngredients != null)
                {
                    knownProductsByCategory.AddRange(knownIngredients);
                    knownProductsByCategory = knownProductsByCategory.Distinct().ToList();
                    break;
                }
                // Matches the first group whose GroupName is exactly this name; unknown names add
                // nothing.
                ProductsCategory choosenCategory = categories.Find(data => data.GroupName.Equals(categoryName));
                if (choosenCategory != null)
                {
                    foreach (int choosenProduct in choosenCategory.ProductsIDs)
                    {
                        if (knownIngredients == null || knownIngredients.Contains(choosenProduct))
                        {
                            //prevent duplication
                            if (!knownProductsByCategory.Contains(choosenProduct))
                                knownProductsByCategory.Add(choosenProduct);
                        }
                    }
                }
            }

            return knownProductsByCategory;
        }

        /// <summary>
        /// A new key starts at 0 and is raised only while below the cap; with cap 2 the calls
        /// return true, true, then false.
        /// </summary>
        private bool TryAddIngredientNumber(Dictionary<int, int> dict, int productKey, int maxNumberOfEncounters)
        {
            if (!dict.ContainsKey(productKey))
            {
                dict.Add(productKey, 0);
            }

            if (dict[productKey] < maxNumberOfEncounters)
            {
                dict[productKey]++;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Empty pieces are dropped, so "a::b:" yields ["a","b"].
        /// </summary>
        private List<string> ParseIngredientsCategory(string categoryMask)
        {
            List<string> ingredientsCategories = categoryMask.Split(productCategoryMaskSplitter).ToList();
            if (ingredientsCategories.Count > 0)
            {
                ingredientsCategories.RemoveAll(data => string.IsNullOrEmpty(data));
                return ingredientsCategories;
            }
            return new List<string>() { categoryMask };
        }
    }
}
