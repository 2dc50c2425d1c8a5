/*
 * Implements a movable lump of raw dough whose state is a list of ingredient-id and milliliter
 * pairs. Its volume comes from DoughStats. Its scale comes from that volume through a cube-root
 * lerp between two configured scales. Its colour and glossiness come from a per-instance copy of a
 * material chosen by the dough configuration. SubtractVolume removes the same fraction of every
 * ingredient, then rescales the dough, and destroys it once 0.5 ml or less remains. Saving keeps
 * the ingredient list and the scale bounds. Loading rebuilds fresh ingredient objects, keeps the
 * scene instance's scale multiplier (which JSON ignores) and refreshes the visuals.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json;
using LanleTix;
using System;
using CS.GUI;

namespace Baking
{
    public class RawDough : DummyMovable, IRawDough
    {
        #region Prototypes
        [Serializable]
        public class RawDoughSave : DummySave
        {
            [JsonProperty] List<IngredientVolumeData> ingredients;
            [JsonProperty] DoughScale doughScaleData;

            /// <summary>
            /// Stores references to the dough's own list and DoughScale object, not copies.
            /// Independent copies are only made in AfterLoadMovable.
            /// </summary>
            public override MovableSave Set(IMovable movable)
            {
                MovableSave toReturn = base.Set(movable);
                RawDough rawDough = (RawDough)movable;
                ingredients = rawDough.ingredients;
                doughScaleData = rawDough.doughScaleData;

                return toReturn;
            }
            public override IMovable AfterLoadMovable()
            {
                RawDough retDough = (RawDough)base.AfterLoadMovable();
                //prevent weird bug
                if(retDough.scalingParent != null)
                    retDough.transform.localScale = Vector3.one;

                retDough.ingredients = new List<IngredientVolumeData>();

                foreach (IngredientVolumeData ingredient in ingredients)
                {
                    // Each entry is recreated, so the loaded dough does not share
                    // IngredientVolumeData objects with this save object.
                    retDough.ingredients.Add(new IngredientVolumeData(ingredient.IngredientID, ingredient.IngredientMilliliters));
                }

                // ScaleMultipler is marked JsonIgnore, so the deserialized doughScaleData does not
                // carry it. The instance's existing value is copied across before the object is
                // replaced.
                float savedScaleMultiplyer = retDough.doughScaleData.ScaleMultipler;
                retDough.doughScaleData = doughScaleData;
                retDough.doughScaleData.ScaleMultipler = savedScaleMultiplyer;

               
                // This runs after the ingredients are restored, because scale and material are
                // both derived from them.
                retDough.UpdateVisuals();
                return retDough;
            }
        }

        [Serializable]
        public class IngredientVolumeData
        {
            [SerializeField, JsonProperty] int ingredientID;
            [SerializeField, JsonProperty] float ingredientMilliliters;

            public int IngredientID { get => ingredientID; set => ingredientID = value; }
            public float IngredientMilliliters { get => ingredientMilliliters; set => ingredientMilliliters = value; }

            public IngredientVolumeData(int ingredientID, float ingredientMilliliters)
            {
                IngredientID = ingredientID;
                IngredientMilliliters = ingredientMilliliters;
            }
        }

        [Serializable]
        public class DoughScale
        {
            /// <summary>
            /// Unity serializes this field but JSON does not, so the multiplier always comes from
            /// the scene or prefab.
            /// </summary>
            [SerializeField, JsonIgnore] float scaleMultipler;
            [SerializeField, JsonProperty] Vector3 minimumScale;
            [SerializeField, JsonProperty] Vector3 maximumScale;
            public float ScaleMultipler { get => scaleMultipler; set => scaleMultipler = value; }
            public Vector3 MinimumScale { get => minimumScale; }
            public Vector3 MaximumScale { get => maximumScale; }
        }
        #endregion

        public float MillilitersVolume => CalculateVolume(true);
        public Vector3 VisualScale => CalculateVisualScale();
        public IReadOnlyList<IngredientVolumeData> IngredientsRead => ingredients;
        public DoughScale DoughScaleData => doughScaleData;

        [Header("[ Debug ]")]
        [SerializeField] List<IngredientVolumeData> ingredients;
        [SerializeField] DoughScale doughScaleData;
        [SerializeField] MeshRenderer doughMeshRenderer;
        [SerializeField] Transform scalingParent;

        private string ColorPropertyName => Game.Configurations.Baking.DoughVisuals.DoughMaterialColorPropertyName;
        private string GlossinessPropertyName => Game.Configurations.Baking.DoughVisuals.DoughMaterialGlossinessPropertyName;

        private Material DoughMaterialInstance { get; set; }

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so every IngredientID in the list must be
        /// unique. The same rule applies in CalculateVolume and UpdateVisualMaterials.
        /// </summary>
        public Dictionary<int, float> DoughIngredients
        {
            get
            {
                Dictionary<int, float> doughIngredients = new Dictionary<int, float>();
                foreach (var ingredient in ingredients)
                {
                    doughIngredients.Add(ingredient.IngredientID, ingredient.IngredientMilliliters);
                }

                return doughIngredients;
            }
        }

        protected override void sendInfoToHoverWindow()
        {
            GUIKitchen.Me.hoverWindow.Show(this);
        }

        public override void OnMoveEnd(SpawnPoint to, Vector3 offset)
        {
            bool inHand = to.InHand;
            // The body becomes kinematic with the hand setting or the table setting, depending on
            // where the move ended. This happens before the base handling runs.
            PhysicsController.MoveRigidbody.IsKinematicExtended(inHand ? PhysicsController.kinematicInHand : PhysicsController.kinematicOnTable);
            base.OnMoveEnd(to, offset);
        }

        /// <summary>
        /// Subtract volume from RawDough
        /// </summary>
        public Dictionary<int, float> SubtractVolume(float amount)
        {
            float currentVolume = MillilitersVolume;
            Dictionary<int, float> subtractedVolume = new Dictionary<int, float>();

            // An amount larger than the final volume takes everything. All current milliliters are
            // returned and the list is emptied. An amount exactly equal to the volume goes through
            // the proportional branch with a ratio of 1.
            if (amount > MillilitersVolume)
            {
                foreach (IngredientVolumeData ingredient in ingredients)
                {
                    subtractedVolume.Add(ingredient.IngredientID, ingredient.IngredientMilliliters);
                }
                ingredients.Clear();
            }
            else
            {
                float uncompressedVolume = CalculateVolume(false);

                // The amount is given in final (compressed) milliliters and is converted to raw
                // milliliters. For example, final 80 and raw 100 with an amount of 40 gives
                // 40*100/80 = 50.
                amount *= (uncompressedVolume / MillilitersVolume);

                // In the example above, 50/100 = 0.5, so each ingredient loses half its
                // milliliters. The returned map holds the removed milliliters per id.
                float waterRatio = Mathf.Clamp01(amount / uncompressedVolume);

                for (int i = 0; i < this.ingredients.Count; i++)
                {
                    float volume = ingredients[i].IngredientMilliliters * waterRatio;
                    ingredients[i].IngredientMilliliters -= volume;
                    subtractedVolume.Add(ingredients[i].IngredientID, volume);
                }
            }
            // This may destroy the dough if the remainder is 0.5 ml or less.
            UpdateVisualScale();

            return subtractedVolume;
        }

        public override void Awake()
        {
            base.Awake();
            UpdateVisuals();
        }

        public override void Update()
        {
            base.Update();
            // The left-click binding is only queried while this dough is the player's active
            // movable and the hovered object is one of the three baking-form types.
            if (Player.Me.ActiveMovable == this && IsHoveredDoughForm())
            {
                Game.Input.LeftClick.GetButton(true, "DLC_CC_measuringCup_pick");
            }
        }

        private bool IsHoveredDoughForm()
            => Game.KitchenServices.KitchenInput.CurrentHovered is BakingFormDoughSlot || Game.KitchenServices.KitchenInput.CurrentHovered is DummyBakingForm || Game.KitchenServices.KitchenInput.CurrentHovered is ContainerBakingForm;

        public void SetIngredients(List<IngredientVolumeData> ingredientsToSet)
        {
            // The list is adopted by reference, not copied. Later subtractions change the caller's
            // IngredientVolumeData objects.
            ingredients = ingredientsToSet;
            UpdateVisuals();
        }

        /// <summary>
        /// With false, this returns the raw sum of milliliters. With true, it returns
        /// DoughStats.CalculateFinalVolume of the stats built from those milliliters. An empty list
        /// returns 0 without building stats.
        /// </summary>
        private float CalculateVolume(bool finalVolume)
        {
            if (ingredients.Count == 0)
                return 0;

            Dictionary<int, float> ingredientsDictionary = new Dictionary<int, float>();
            foreach (IngredientVolumeData data in ingredients)
            {
                ingredientsDictionary.Add(data.IngredientID, data.IngredientMilliliters);
            }

            if (!finalVolume)
                return ingredientsDictionary.Sum(element => element.Value);
            else
                return DoughStats.CalculateFinalVolume(ingredientsDictionary);
        }

        public void OverrideVisualScale(Vector3 scale)
        {
            if (scalingParent != null)
            {
                scalingParent.localScale = scale;
            }
            else
                transform.localScale = scale;
        }

        /// <summary>
        /// Tweens with DOTween over time seconds. It targets the scaling parent when one is
        /// assigned, otherwise the dough's own transform, as the other scale methods do.
        /// </summary>
        public void DoScale(Vector3 scale, float time)
        {
            if (scalingParent != null)
            {
                scalingParent.DOScale(scale, time);
            }
            else
                transform.DOScale(scale, time);
        }

        public void UpdateVisualScale()
        {
            if (scalingParent != null)
            {
                scalingParent.localScale = VisualScale;
            }
            else
                transform.localScale = VisualScale;

            

            // A dough in the player's hand is thrown first, so the hand does not keep a reference
            // to the destroyed object.
            if (MillilitersVolume <= 0.5f)
            {
                if (Player.Me.ActiveMovable == (IMovable)this)
                    ActionsManager.Me.Throw(this);

                Destroy(gameObject);
            }
        }
        private void UpdateVisuals()
        {
            UpdateVisualScale();
            UpdateVisualMaterials();
        }

        private Vector3 CalculateVisualScale()
        {
            // Taking the cube root of volume/4 grows size like a solid's side length. For example,
            // 256 ml gives 256/4 = 64, whose cube root is 4. With a multiplier of 0.5 and
            // MaximumScale.x of 2, t = 4*0.5/2 = 1, which is the maximum scale. Vector3.Lerp
            // clamps t to the range 0 to 1.
            float smoothingFactor = 4; // Adjust this to control the smoothness
            float currentVolume = Mathf.Pow(MillilitersVolume / smoothingFactor, 1f / 3f);
            return Vector3.Lerp(doughScaleData.MinimumScale, doughScaleData.MaximumScale, currentVolume * doughScaleData.ScaleMultipler/doughScaleData.MaximumScale.x);
        }

        private void UpdateVisualMaterials()
        {
            Dictionary<int, float> ingredientsDictionary = new Dictionary<int, float>();
            ingredients.ForEach(element => ingredientsDictionary.Add(element.IngredientID, element.IngredientMilliliters));

            List<BakingProductStats> cakeDoughBakingStats = BakingProductStats.GetBakingProductStats(ingredientsDictionary);
            
            Material doughMaterial = Game.Configurations.Baking.DoughVisuals.FindDoughMaterial(cakeDoughBakingStats);
            float glossiness = Game.Configurations.Baking.DoughVisuals.EvaluateDoughMaterialGlossiness(cakeDoughBakingStats);
     
            // Each call makes a new Material copy, so the previous copy is destroyed first to keep
            // instances from piling up.
            if (DoughMaterialInstance != null)
                Destroy(DoughMaterialInstance);

            DoughMaterialInstance = new Material(doughMaterial);
            // Assigning the private copy to sharedMaterial lets the property changes below affect
            // only this dough.
            doughMeshRenderer.sharedMaterial = DoughMaterialInstance;

            doughMeshRenderer.sharedMaterial.SetFloat(GlossinessPropertyName, glossiness);
            doughMeshRenderer.sharedMaterial.SetColor(ColorPropertyName, GetDoughColor(cakeDoughBakingStats));
        }

        private Color GetDoughColor(List<BakingProductStats> cakeDoughBakingStats)
        {
            float hue, saturation, brightness;
            Color.RGBToHSV(DoughStats.CalculateColorValue(cakeDoughBakingStats), out hue, out saturation, out brightness);

            // Scales saturation down by the configured fraction. For example, a decrease of 0.3
            // turns a saturation of 0.8 into 0.56. Hue and brightness are unchanged.
            saturation = (1 - Game.Configurations.Baking.DoughVisuals.UnderbakedColorSaturationPercentageDecrease) * saturation;
            
            return Color.HSVToRGB(hue, saturation, brightness);
        }

        public override MovableSave SaveMovable() => new RawDoughSave().Set(this);
    }
}
