/*
 * Stores dough as amounts per ingredient ID, plus two derived totals: MillilitersVolume, the final
 * dough volume computed by DoughStats, and the plain sum of the ingredient values. UpdateVolumes
 * recomputes both after every change, so the two totals always describe the current dictionary.
 * Removals take the same fraction from every ingredient, which keeps the mix proportions
 * unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Baking
{
    public class BakingDoughDispenserRawDough : IRawDough
    {
        public float MillilitersVolume { get; private set; }

        /// <summary>
        /// Returns the same dictionary instance that later additions and removals change.
        /// </summary>
        public Dictionary<int, float> DoughIngredients => CurrentIngredients;

        private Dictionary<int, float> CurrentIngredients { get; set; } = new Dictionary<int, float>();
        private float IngredientsVolumeValuesSum { get; set; }

        /// <summary>
        /// Converts the requested final volume into raw-sum units, then removes that fraction of
        /// each ingredient. For example, {1: 600, 2: 200} has a sum of 800 and a volume of 1000, so
        /// a request for 250 becomes 200 raw, a ratio of 0.25, and {1: 150, 2: 50}. An empty store
        /// returns an empty dictionary, and a request is capped at the held volume.
        /// </summary>
        public Dictionary<int, float> SubtractVolume(float millilitersVolume)
        {
            var result = new Dictionary<int, float>();

            if (Mathf.Approximately(MillilitersVolume, 0f)) return result;

            millilitersVolume = Mathf.Min(millilitersVolume, MillilitersVolume);

            millilitersVolume *= IngredientsVolumeValuesSum / MillilitersVolume;

            float ratio = millilitersVolume / IngredientsVolumeValuesSum;

            foreach (var element in CurrentIngredients)
            {
                result.Add(element.Key, element.Value * ratio); 
            }

            foreach (var element in result)
            {
                CurrentIngredients[element.Key] -= element.Value;
            }

            UpdateVolumes();

            return result;
        }

        /// <summary>
        /// Scales the incoming amounts so that their final volume equals volume. For example, a 500
        /// ml final volume with volume 100 gives a coefficient of 0.2 on each amount.
        /// </summary>
        public void AddIngredients(IReadOnlyDictionary<int, float> ingredients, float volume)
        {
            float resultsVolume = DoughStats.CalculateFinalVolume(ingredients);
            float coefficent = volume / resultsVolume;

            foreach (var element in ingredients)
            {
                if (!CurrentIngredients.ContainsKey(element.Key))
                {
                    CurrentIngredients.Add(element.Key, 0);
                }

                CurrentIngredients[element.Key] += element.Value * coefficent;
            }

            UpdateVolumes();
        }

        public void Clear()
        {
            CurrentIngredients.Clear();
            UpdateVolumes();
        }

        private void UpdateVolumes()
        {
            MillilitersVolume = DoughStats.CalculateFinalVolume(CurrentIngredients);
            IngredientsVolumeValuesSum = CurrentIngredients.Sum(element => element.Value);
        }
    }
}
