/*
 * Tutorial configuration filled by the property initializer. PrepareDictionary then builds id
 * lookups for tutorials and categories. It also builds, for each category, a list of its tutorials
 * ordered by Order, so reads through the lookups depend on that step having run.
 */
using System.Collections.Generic;
using System.Linq;
using Configuration;
using Sushi.Tutorial;

namespace Sushi.Configuration
{
    [PropertyInitializeDefaultType(typeof(SushiTutorialConfigurationNode))]
    public class SushiTutorialConfiguration
    {
        [PropertyInitialize]
        public List<TutorialCategory> Categories { get; private set; }
        [PropertyInitialize]
        public List<TutorialConfiguration> Tutorials { get; private set; }
        [PropertyInitialize]
        public IReadOnlyList<TriggerableEventBase> Triggers { get; private set; }
        
        [PropertyInitialize]
        public float DefaultSubtitlePivot { get; private set; }
        [PropertyInitialize]
        public float DefaultSubtitlePosition { get; private set; }

        /// <summary>
        /// Both fields are replaced wholesale in PrepareDictionary.
        /// </summary>
        private Dictionary<int, TutorialConfiguration> tutorialsDictionary = new Dictionary<int, TutorialConfiguration>();
        private Dictionary<int, TutorialCategory> categories = new Dictionary<int, TutorialCategory>();
        private readonly Dictionary<int, IReadOnlyList<TutorialConfiguration>> tutorialsByCategory
            = new Dictionary<int, IReadOnlyList<TutorialConfiguration>>();
        public IReadOnlyDictionary<int, IReadOnlyList<TutorialConfiguration>> TutorialsByCategory => tutorialsByCategory;

        [AfterPropertyAutoInitialize]
        private void PrepareDictionary()
        {
            // ToDictionary throws ArgumentException on a repeated Id, so duplicate tutorial or
            // category ids stop initialization.
            tutorialsDictionary = Tutorials.ToDictionary(x => x.Id);
            categories = Categories.ToDictionary(x => x.Id);
            foreach (var category in Categories)
            {
                if (!tutorialsByCategory.ContainsKey(category.Id))
                {
                    // Each category maps to a snapshot array of its tutorials sorted by Order. A
                    // category with no tutorials gets an empty array.
                    tutorialsByCategory.Add(
                        category.Id, Tutorials.Where(x => x.CategoryId == category.Id).OrderBy(x => x.Order).ToArray());
                }
            }
        }

        public bool TryGetTutorialData(int id, out TutorialConfiguration configuration)
        {
            return tutorialsDictionary.TryGetValue(id, out configuration);
        }

        public bool TryGetCategory(int id, out TutorialCategory category)
        {
            return categories.TryGetValue(id, out category);
        }
    }
}
