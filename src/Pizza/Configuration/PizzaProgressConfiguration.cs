/*
 * Collects ingredient unlock priorities and prestige levels from progress configuration nodes and
 * answers lookups against them. Initialize rebuilds both collections. For each ingredient ID and
 * each prestige Level, the first node entry is kept and later ones are dropped without a log. The
 * prestige queries filter and sort by the Prestige threshold on every call and return either the
 * highest level already reached or the next one above it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Configuration;

namespace Pizza.Configuration
{
    public class PizzaProgressConfiguration
    {
        private Dictionary<int, int> ingredientsUnlockPriority;
        public IReadOnlyDictionary<int, int> IngredientsUnlockPriority => ingredientsUnlockPriority;
        
        private List<PrestigeLevelInfo> prestigeLevels;
        /// <summary>
        /// AsReadOnly wraps the list, so callers get a read-only view of it, not a separate copy.
        /// </summary>
        public ReadOnlyCollection<PrestigeLevelInfo> PrestigeLevels => prestigeLevels.AsReadOnly();

        #region Initialize
        
        [CustomInitialize]
        public void Initialize(ConfigurationNodesCollection configurationNodesCollection)
        {
            TryFetchDataFromConfigurationNodes(configurationNodesCollection);
        }
        #endregion
        
        private void TryFetchDataFromConfigurationNodes(ConfigurationNodesCollection configurationNodesCollection)
        {
            var configs = configurationNodesCollection.GetNodes<PizzaProgressConfigurationNode>();
            ingredientsUnlockPriority = new Dictionary<int, int>();
            prestigeLevels = new List<PrestigeLevelInfo>();
            foreach (var item in configs)
            {
                foreach (var ingridient in item.IngredientsUnlockPriority)
                {
                    if (!ingredientsUnlockPriority.ContainsKey(ingridient.Key))
                    {
                        ingredientsUnlockPriority.Add(ingridient.Key, ingridient.Value);
                    }
                }
                
                foreach (var level in item.PrestigeLevels)
                {
                    // Levels are de-duplicated by Level with a linear scan, so the cost of loading
                    // grows quadratically with the number of levels.
                    if (!prestigeLevels.Any(pp => pp.Level == level.Level))
                    {
                        prestigeLevels.Add(level);
                    }
                }
            }
        }

        public int GetIngridientUnlockPriority(int id)
        {
            if (ingredientsUnlockPriority.TryGetValue(id, out int result))
            {
                return result;
            }

            // An ID with no configured priority gets 0.
            return 0;
        }

        public PrestigeLevelInfo GetCurrentPrestigeLevelInfo(int currentPrestige)
        {
            // Picks the highest Prestige that does not exceed currentPrestige, or default when
            // every level needs more. For example, thresholds 0, 10 and 25 with currentPrestige 12
            // give the level at 10.
            return prestigeLevels.Where(p => p.Prestige <= currentPrestige).OrderBy(p => p.Prestige).LastOrDefault();
        }
        
        public PrestigeLevelInfo GetNextPrestigeLevelInfo(int currentPrestige)
        {
            // Picks the lowest Prestige strictly above currentPrestige. With thresholds 0, 10 and
            // 25, a value of 12 gives 25, and a value of 25 or more gives default.
            return prestigeLevels.Where(p => p.Prestige > currentPrestige).OrderBy(p => p.Prestige).FirstOrDefault();
        }
    }
}
