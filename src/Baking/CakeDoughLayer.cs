/*
 * Holds a dough layer's ingredient volumes keyed by integer id. Each addition re-evaluates the
 * dough recipe id and dough type against the configured definitions, then recomputes the hashtags
 * and final volume and raises the volume-changed event. Saving flattens the dictionary into
 * parallel key and volume arrays. Loading replays those arrays through the same add path, so the
 * recipe, type, hashtags and volume are derived again rather than read back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    [Serializable]
    public class CakeDoughLayer : CakeLayer
    {
        public int DoughID { get; private set; }
        public DoughType DoughType { get; private set; }
        /// <summary>
        /// Counts ingredient entries, not volume, so a layer holding only zero-volume entries is
        /// not empty.
        /// </summary>
        public bool IsEmpty => IngredientsMillilitersVolumes.Count == 0;

        public Dictionary<int, float> IngredientsMillilitersVolumes { get; set; }

        public CakeDoughLayer()
        {
            IngredientsMillilitersVolumes = new Dictionary<int, float>();
            DoughType = DoughType.Unknown;
            HashTags = new Dictionary<string, float>();
        }

        public void AddIngredientsMilliliters(IReadOnlyDictionary<int, float> ingredientsMilliliters)
        {
            foreach(KeyValuePair<int, float> singleIngredientMilliliters in ingredientsMilliliters)
            {
                AddIngredientMilliliters(singleIngredientMilliliters.Key, singleIngredientMilliliters.Value);
            }
        }

        public void AddIngredientMilliliters(int id, float millilitersVolume)
        {
            if (!IngredientsMillilitersVolumes.ContainsKey(id))
            {
                // A new id is seeded with 0 so the += below works, and a repeated id adds to its
                // existing volume.
                IngredientsMillilitersVolumes.Add(id, 0);
            }
            IngredientsMillilitersVolumes[id] += millilitersVolume;

            // The whole dictionary is evaluated again on every single addition, so adding N
            // ingredients evaluates N times and only the last result is kept.
            DoughID = Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(IngredientsMillilitersVolumes);
            DoughType = Game.Configurations.Baking.DoughDefinitions.EvaluateDoughType(DoughID);

            RecalculateHashtags();
            RecalculateVolume();

            OnVolumeChanged();
        }

        public override void RecalculateHashtags()
        {
            HashTags = DoughStats.CalculateHashtags(BakingProductStats.GetBakingProductStats(IngredientsMillilitersVolumes));
        }

        public override CakeLayerSave Save()
        {
            // base.Save builds its instance through the CreateSaveInstance override below, which
            // is why this cast yields a CakeDoughLayerSave.
            CakeDoughLayerSave baseSaveInstance = base.Save() as CakeDoughLayerSave;
            // Dictionary key and value collections enumerate in the same order, so index i of the
            // two arrays describes one ingredient.
            baseSaveInstance.ingredientsKeys = new int[IngredientsMillilitersVolumes.Keys.Count];
            baseSaveInstance.ingredientsVolumes = new float[IngredientsMillilitersVolumes.Values.Count];
            IngredientsMillilitersVolumes.Keys.CopyTo(baseSaveInstance.ingredientsKeys, 0);
            IngredientsMillilitersVolumes.Values.CopyTo(baseSaveInstance.ingredientsVolumes, 0);
            return baseSaveInstance;
        }

        public override void Load(CakeLayerSave cakeLayerSave)
        {
            CakeDoughLayerSave doughLayerSave = cakeLayerSave as CakeDoughLayerSave;
            for(int i = 0; i < doughLayerSave.ingredientsKeys.Length; ++i)
            {
                // base.Load is not called, and the volume and hashtags come from the replayed
                // additions; the entries are added to whatever the layer already holds.
                AddIngredientMilliliters(doughLayerSave.ingredientsKeys[i], doughLayerSave.ingredientsVolumes[i]);
            }
        }

        protected override CakeLayerSave CreateSaveInstance()
        {
            return new CakeDoughLayerSave();
        }

        private void RecalculateVolume()
        {
            MillilitersVolume = DoughStats.CalculateFinalVolume(IngredientsMillilitersVolumes);
        }
    }

    [Serializable]
    public class CakeDoughLayerSave : CakeLayerSave
    {
        public int[] ingredientsKeys;
        public float[] ingredientsVolumes;

        public override CakeLayer CreateLayerInstance()
        {
            return new CakeDoughLayer();
        }
    }
}
