/*
 * Setup step that overrides the overcooking and undercooking multipliers of product parts for the
 * one cooking method chosen by valuesToChange. Parts come either from the list assigned in the
 * inspector or from a fresh scene search for every part whose ID is in productIDs. Apply gathers
 * the parts, then ApplyNewThermals writes the two speeds into the matching pair of fields in each
 * part's thermal stats.
 */
namespace CS.CookingSchool
{
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    
    public class CSTSSetProductHeatingSpeed : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        /// <summary>
        /// selected uses the products list as assigned; allWithID replaces it with search results
        /// on each Apply.
        /// </summary>
        public enum SearchType
        {
            selected, allWithID
        }
        
        public SearchType productsToAffect;
        
        public List<ProductPart> products;
        public int[] productIDs;
        
        public GoodnesType valuesToChange;
        
        /// <summary>
        /// Written into the under multiplier of the chosen method, while overcookedSpeed goes into
        /// the over multiplier.
        /// </summary>
        public float undercookedSpeed;
        public float overcookedSpeed;
        
        public void Apply()
        {
            // The list is rebuilt only when searching by ID; with selected the assigned list is
            // used as is.
            if (productsToAffect == SearchType.allWithID)
            {
                // Replacing the field means that after an allWithID run, products holds the parts
                // found rather than the inspector list.
                products = new List<ProductPart>();
            }
            switch (productsToAffect)
            {
                case SearchType.allWithID:
                    foreach (int id in productIDs)
                    {
                        // The scene is searched once per ID, so a duplicate ID adds the same parts
                        // again: productIDs {3, 3} lists each part with ID 3 twice, which just
                        // writes the same values twice.
                        products.AddRange(FindObjectsOfType<ProductPart>().Where(x => x.ID == id).ToList());
                    }
                    
                    break;
            }
            
            foreach (var p in products)
            {
                ApplyNewThermals(p);
            }
        }

        void ApplyNewThermals(ProductPart pp)
        {
            // Only the six thermal GoodnesType values listed here change anything; any other value
            // leaves the part untouched.
            switch (valuesToChange)
            {
                case GoodnesType.ThermalBaking:
                    pp.stats.thermalGoodness.overMultiplierBake = overcookedSpeed;
                    pp.stats.thermalGoodness.underMultiplierBake = undercookedSpeed;
                    break;
                case GoodnesType.ThermalBoiling:
                    pp.stats.thermalGoodness.overMultiplierBoil = overcookedSpeed;
                    pp.stats.thermalGoodness.underMultiplierBoil = undercookedSpeed;
                    break;
                case GoodnesType.ThermalDeepFrying:
                    pp.stats.thermalGoodness.overMultiplierDeepFry = overcookedSpeed;
                    pp.stats.thermalGoodness.underMultiplierDeepFry = undercookedSpeed;
                    break;
                case GoodnesType.ThermalFrying:
                    pp.stats.thermalGoodness.overMultiplierFry = overcookedSpeed;
                    pp.stats.thermalGoodness.underMultiplierFry = undercookedSpeed;
                    break;
                case GoodnesType.ThermalGrilled:
                    pp.stats.thermalGoodness.overMultiplierGrilled = overcookedSpeed;
                    pp.stats.thermalGoodness.underMultiplierGrilled = undercookedSpeed;
                    break;
                case GoodnesType.ThermalMicrowave:
                    pp.stats.thermalGoodness.overMultiplierMicrovawe = overcookedSpeed;
                    pp.stats.thermalGoodness.underMultiplierMicrovawe = undercookedSpeed;
                    break;
            }
        }
    }
}
