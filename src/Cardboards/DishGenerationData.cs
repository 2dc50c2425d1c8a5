/*
 * Fame level and positive and negative requirement counts passed to each customer's dish
 * selection.
 */
namespace Cardboards
{
    public class DishGenerationData
    {
        public int FameLevel { get; set; }

        public int AmountOfPositiveRequirements { get; set; }

        public int AmountOfNegativeRequirements { get; set; }
    }
}
