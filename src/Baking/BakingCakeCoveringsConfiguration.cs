using System.Collections.Generic;
using System.Linq;
using Configuration;

namespace Baking
{
    /// <summary>
    /// The cake coverings (frostings and icings) by their name id, read from the covering node.
    /// </summary>
    [PropertyInitializeDefaultType(typeof(BakingCakeCoveringDefinitionConfigurationNode))]
    public class BakingCakeCoveringsConfiguration
    {
        [PropertyInitialize(InitializerType = typeof(ListAggregatePropertyInitializer))]
        private List<CakeCoveringDefinition> CakeCoveringDefinitionCollection { get; set; } = new List<CakeCoveringDefinition>();

        public IEnumerable<string> CakeCoveringIDs => CakeCoveringDefinitionCollection.Select(definition => definition.NameID);

        public CakeCoveringDefinition FindCakeCoveringDefinition(string nameID)
        {
            if (string.IsNullOrEmpty(nameID))
            {
                return null;
            }

            return CakeCoveringDefinitionCollection.Find(definition => definition.NameID == nameID);
        }

        /// <summary>A new list each call; an unknown covering has no hashtags.</summary>
        public List<BakingHashtag> FindCoveringHashtags(string nameID)
        {
            CakeCoveringDefinition definition = FindCakeCoveringDefinition(nameID);
            return definition != null ? new List<BakingHashtag>(definition.Hashtags) : new List<BakingHashtag>();
        }

        [AfterPropertyAutoInitialize]
        private void HandleAfterPropertyAutoInitialize()
        {
            // The binary flags that hashtag evaluation reads are the copied ones.
            CakeCoveringDefinitionCollection.ForEach(definition => definition.CopyHashtags());
        }
    }
}
