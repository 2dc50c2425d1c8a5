/*
 * Static helpers that score a cake's bake, classify its bake state, derive baking parameters, and
 * build whole-form cakes. Scoring and state treat the cake as a sphere of equal volume and take
 * 15% of its radius as the outer crust width. The crust's share of the total volume
 * (CalculateVratio) then scales the bake points and thresholds. Creating a cake checks the raw
 * dough against the form's box volume, instantiates the form's cake prefab, places and initializes
 * it from the form definition, then moves that volume of dough into its topmost dough layer.
 */
using UnityEngine;
using LanleTix;
using System.Collections.Generic;

namespace Baking
{
    public static class CakeHelpers
    {
        /// <summary>
        /// Carries the form, raw dough and placement for the CreateWholeFormCake overloads; unset
        /// Position and Rotation stay at their default struct values.
        /// </summary>
        public class CakeCreationData
        {
            public FormType FormType { get; set; }
            public int FormID { get; set; }
            public IRawDough RawDough { get; set; }
            public Vector3 Position { get; set; }
            public Quaternion Rotation { get; set; }

            public Transform Parent { get; set; }

            public CakeCreationData()
            {

            }

            public CakeCreationData(FormType formType, int formID)
            {
                this.FormType = formType;
                this.FormID = formID;
            }

            public CakeCreationData(FormType formType, int formID, IRawDough rawDough)
            {
                this.FormType = formType;
                this.FormID = formID;
                this.RawDough = rawDough;
            }

            public CakeCreationData(FormType formType, int formID, IRawDough rawDough, Vector3 position, Quaternion rotation, Transform parent = null)
            {
                this.FormType = formType;
                this.FormID = formID;
                this.RawDough = rawDough;
                this.Position = position;
                this.Rotation = rotation;
                this.Parent = parent;
            }
        }

        public static float CalculateCakeScore(Cake cake)
        {
            float a = 50f;
            float c50 = 100f;
            float sphereRadiusByVolume = CalculateRadiusOfSphereByVolume(cake.MillilitersVolume);
            float cVratio = CalculateVratio(cake);
            // bakePoints and this minimum share the factor cVratio, so pointsRatio reduces to 50 *
            // BakePoints / OptimalBakePoints and equals 50 at the optimum.
            float minimumBakePoints = cake.BakingParameters.OptimalBakePoints * cVratio / a;
            float bakePoints = cake.BakePoints * cVratio;
            float pointsRatio = bakePoints / minimumBakePoints;
            float pointsRatioMinusfiticty = pointsRatio - a;

            // With d = pointsRatio - 50, this is |d + d²/100| for d >= 0 and |d - d²/100|
            // otherwise, so deviations grow quadratically. Example: BakePoints at 1.2 × optimal
            // gives ratio 60, d = 10, result 11, and the exact optimum gives 0.
            float baseResult = Mathf.Abs((pointsRatioMinusfiticty >= 0 ? pointsRatio + (pointsRatioMinusfiticty * pointsRatioMinusfiticty) / c50 : pointsRatio - (pointsRatioMinusfiticty * pointsRatioMinusfiticty) / c50) - a);
            baseResult = baseResult >= 75 ? 75 : baseResult;
            float heatPoints = cake.TemperaturePenetration / sphereRadiusByVolume;
            // Heat reaching the sphere radius earns the full 25; a penetration of half the radius
            // earns 12.5.
            float checkResult = (heatPoints > 1 ? 1 : heatPoints) * 25;
            float maximumPointsForCake = cVratio * cake.BakingParameters.MaximumBakePoints;
            float minimumPointsForCake = cVratio * cake.BakingParameters.MinimumBakePoints;

            float adjustedChecPoints = bakePoints - maximumPointsForCake;
            // cVratio cancels here as well, so this is (BakePoints - MaximumBakePoints) /
            // MinimumBakePoints clamped to at most 1. Example: 120 points, max 100 and min 40 give
            // 0.5, which halves the heat score.
            float burnPercentage = ((adjustedChecPoints > 0 ? adjustedChecPoints : 0) / minimumPointsForCake) > 1 ? 1 : ((adjustedChecPoints > 0 ? adjustedChecPoints : 0) / minimumPointsForCake);
            float burnPoints = (1 - burnPercentage) * checkResult;

            // When burnPercentage stays within 0..1, the result runs from 0 to 100: up to 75 for
            // closeness to the optimum plus up to 25 for heat.
            return 75f - baseResult + burnPoints;
        }

        /// <summary>
        /// Returns the inside as baked only when bake points reach the minimum and heat penetrates
        /// past the sphere radius. The outside is baked between the thresholds, overbaked above the
        /// maximum and underbaked below the minimum.
        /// </summary>
        public static CakeBakeState EvaluateBakeState(Cake cake)
        {
            float sphereRadiusByVolume = CalculateRadiusOfSphereByVolume(cake.MillilitersVolume);
            float cVratio = CalculateVratio(cake);
            float maximumPointsForCake = cVratio * cake.BakingParameters.MaximumBakePoints;
            float minimumPointsForCake = cVratio * cake.BakingParameters.MinimumBakePoints;
            float bakePoints = cVratio * cake.BakePoints;

            bool bakePointsAboveThreshold = bakePoints > maximumPointsForCake;
            bool bakePointsBelowThreshold = bakePoints < minimumPointsForCake;
            // With the minimum below the maximum, at most one flag can be true, so equal flags
            // mean both are false and the points lie within range.
            bool bakePointsBetweenThresholds = bakePointsAboveThreshold == bakePointsBelowThreshold;

            bool temperaturePenetrationIsHighEnough = cake.TemperaturePenetration > sphereRadiusByVolume;

            CakeBakeState bakeState = new CakeBakeState
                (
                     !bakePointsBelowThreshold && temperaturePenetrationIsHighEnough ? InternalBakeState.Baked : InternalBakeState.Underbaked,
                     bakePointsBetweenThresholds ? OuterBakeState.Baked : (bakePointsAboveThreshold ? OuterBakeState.Overbaked : OuterBakeState.Underbaked)
               );

            return bakeState;
        }

        /// <summary>
        /// Shrinks each box dimension once by the crust width and returns the fraction of volume
        /// outside that inner box. Example: 1000 ml in a 10×10×10 box gives a radius of about 6.20
        /// and a crust of about 0.93. The inner volume is about 746, so the ratio is about 0.254.
        /// Milliliters and cubic centimeters are used as the same unit.
        /// </summary>
        private static float CalculateVratio(Cake cake)
        {
            float outsideLayerWidth = CalculateOutsideLayerWidth(CalculateRadiusOfSphereByVolume(cake.MillilitersVolume));

            float cakeinsideVolume = (cake.BaseAreaCentimetersWidth - outsideLayerWidth) * (cake.BaseAreaCentimetersDepth - outsideLayerWidth) * (cake.CentimetersHeight - outsideLayerWidth);
            float cVratio = ((cake.MillilitersVolume - cakeinsideVolume) / cake.MillilitersVolume);
            return cVratio;
        }

        private static float CalculateOutsideLayerWidth(float sphereRadius)
        {
            return sphereRadius * 0.15f;
        }
        private static float CalculateOutsideLayerCentimetersVolume(float width, float depth, float height, float outsideLayerWidth)
        {
            return (width - outsideLayerWidth) * (depth - outsideLayerWidth) * (height - outsideLayerWidth);
        }

        /// <summary>
        /// Inverts V = 4/3·π·r³, so r = cbrt(3V / 4π); for example, 1000 gives about 6.20.
        /// </summary>
        private static float CalculateRadiusOfSphereByVolume(float volume)
        {
            return Mathf.Pow(volume * 3 / (4 * Mathf.PI), 1f / 3);
        }

        /// <summary>
        /// The height factor runs from 0.5 for a zero-height layer to 1 at the form's maximum
        /// height. Example: a form time of 600, a dough ratio of 1.2 and half height give 0.75 ×
        /// 720 = 540, then rounded to a tenth.
        /// </summary>
        public static float CalculatePrefferedTime(float layerHeight, float doughTimeRatio, float formMaxH, float formPrefTime)
        {
            var ratioValue = (0.5f + layerHeight / formMaxH / 2);

            var fullPreferredTime = formPrefTime * doughTimeRatio;
            return (ratioValue * fullPreferredTime).RoundedToTheNearestTenth();
        }

        /// <summary>
        /// Takes volume-weighted averages over the dough layers; each layer's weight is its volume
        /// divided by the cake's volume. Layers with no dough definition add nothing, so the
        /// weights then sum below 1 and the averages come out lower. Only the temperature is
        /// rounded, and the time uses the whole cake height.
        /// </summary>
        public static BakingParameters CalculateCakeBakingParameters(Cake cake)
        {
            BakingParameters returnValue = new BakingParameters();

            // Order does not matter here because every value is a sum.
            List<CakeDoughLayer> cakeLayers = cake.Layers.FindLayersTopDown<CakeDoughLayer>();

            float doughTimeRatio = 0;

            foreach (CakeDoughLayer cakeDoughLayer in cakeLayers)
            {
                DoughDefinition doughDef = Game.Configurations.Baking.DoughDefinitions.FindDoughDefinition(cakeDoughLayer.DoughID);
                if (doughDef != null)
                {
                    float layerMillilitersVolumePercent = cakeDoughLayer.MillilitersVolume / cake.MillilitersVolume;
                    returnValue.PreferredCelsiusTemperature += DoughStats.CalculateOptimalTemperature(cakeDoughLayer.IngredientsMillilitersVolumes) * layerMillilitersVolumePercent;
                    doughTimeRatio += (DoughStats.CalculateTotalTimeRatioValue(BakingProductStats.GetBakingProductStats(cakeDoughLayer.IngredientsMillilitersVolumes))) * layerMillilitersVolumePercent;
                    returnValue.TemperatureVulnerability += DoughStats.CalculateDoughTemperatureVulnerability(cakeDoughLayer.IngredientsMillilitersVolumes) * layerMillilitersVolumePercent;
                }
            }
            returnValue.PreferredCelsiusTemperature = returnValue.PreferredCelsiusTemperature.RoundedToTheNearestTenth();
            returnValue.PreferredSecondsTime = CalculatePrefferedTime(cake.CentimetersHeight, doughTimeRatio, cake.FormDerrivedMaxHeight, cake.FormDerivedPrefferedTime);
            return returnValue;
        }

        /// <summary>
        /// Evaluates one ingredient mix as a single dough; cakeHeight fills the form-max-height
        /// slot and layerHeight defaults to 1. An unrecognized recipe returns default parameters.
        /// </summary>
        public static BakingParameters CalculateCakeBakingParameters(IReadOnlyDictionary<int, float> ingredients, float cakeHeight, float formPreferredTime, int layerHeight = 1)
        {
            BakingParameters returnValue = new BakingParameters();
            int doughId = Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(ingredients);
            DoughDefinition doughDef = Game.Configurations.Baking.DoughDefinitions.FindDoughDefinition(doughId);
            if (doughDef != null)
            {
                returnValue.PreferredCelsiusTemperature = DoughStats.CalculateOptimalTemperature(ingredients);
                returnValue.PreferredSecondsTime = CalculatePrefferedTime(layerHeight, DoughStats.CalculateTotalTimeRatioValue(BakingProductStats.GetBakingProductStats(ingredients)), cakeHeight, formPreferredTime);
                returnValue.TemperatureVulnerability = DoughStats.CalculateDoughTemperatureVulnerability(ingredients);
            }

            return returnValue;
        }

        /// <summary>
        /// The prefab is looked up by the id's decimal string; a missing prefab returns null
        /// without instantiating anything.
        /// </summary>
        public static Cake CreateCake(int id, Vector3 position, Quaternion rotation, AssetBundleType bundleType)
        {
            GameObject cakePrefab = Game.AssetBundles.LoadAsset<GameObject>(bundleType, id.ToString());
            if (cakePrefab != null)
            {
                GameObject cakeObject = Object.Instantiate(cakePrefab);
                cakeObject.transform.position = position;
                cakeObject.transform.rotation = rotation;
                return cakeObject.GetComponent<Cake>();
            }

            return null;
        }

        /// <summary>
        /// Uses the form's full box volume in cubic centimeters and returns 0 for an unknown form.
        /// </summary>
        public static float CalculateWholeFormCakeVolume(FormType formType, int formID)
        {
            FormDefinition formDefinition = Game.Configurations.Baking.FormDefinitions.GetFormDefinition(formType, formID);
            if (formDefinition == null)
            {
                return 0.0f;
            }

            float cakeMaxHeight = formDefinition.FormMaxHeight;
            float cakeWidth = formDefinition.FormWidthInCentimeters;
            float cakeDepth = formDefinition.FormDepthInCentimeters;

            return cakeMaxHeight * cakeWidth * cakeDepth;
        }

        /// <summary>
        /// A null dough fails. An unknown form has volume 0, so any dough passes here, and
        /// CreateWholeFormCake then rejects that form on its own definition check.
        /// </summary>
        public static bool HasEnoughIngredientsToCreateWholeFormCake(FormType formType, int formID, IRawDough rawDough)
        {
            float cakeVolume = CalculateWholeFormCakeVolume(formType, formID);
            return rawDough != null && rawDough.MillilitersVolume >= cakeVolume;
        }

        public static Cake CreateWholeFormCake(CakeCreationData cakeCreationData)
        {
            if(CreateWholeFormCake(cakeCreationData, out Cake createdCake))
            {
                return createdCake;
            }
            return null;
        }

        public static bool CreateWholeFormCake(CakeCreationData cakeCreationData, out Cake createdCake)
        {
            if(!HasEnoughIngredientsToCreateWholeFormCake(cakeCreationData.FormType, cakeCreationData.FormID, cakeCreationData.RawDough))
            {
                createdCake = null;
                return false;
            }

            FormDefinition formDefinition = Game.Configurations.Baking.FormDefinitions.GetFormDefinition(cakeCreationData.FormType, cakeCreationData.FormID);
            if (formDefinition == null)
            {
                createdCake = null;
                return false;
            }
            int formCakeID = Game.Configurations.Baking.FormDefinitions.GetCakeId(cakeCreationData.FormType, cakeCreationData.FormID);
            float cakeVolume = CalculateWholeFormCakeVolume(cakeCreationData.FormType, cakeCreationData.FormID);

            // CreateCake returns null if the prefab can't be loaded, and creation then fails.
            createdCake = CreateCake(formCakeID, cakeCreationData.Position, cakeCreationData.Rotation, AssetBundleType.DUMMY);
            if (createdCake == null)
            {
                return false;
            }

            // With worldPositionStays false the local transform is kept, so the world position and
            // rotation are assigned again to land the cake at the requested pose under any parent.
            createdCake.transform.SetParent(cakeCreationData.Parent, worldPositionStays: false);
            createdCake.transform.position = cakeCreationData.Position;
            createdCake.transform.rotation = cakeCreationData.Rotation;

            createdCake.Initialize(
                formDefinition.FormWidthInCentimeters,
                formDefinition.FormDepthInCentimeters,
                formDefinition.FormMaxHeight,
                formDefinition.FormPrefferedBaingTime,
                formDefinition.FormTag,
                formDefinition.MaxPortionCount
            );

            // The form's whole volume is taken from the raw dough and added to the cake's topmost
            // dough layer, which the prefab must already contain.
            createdCake.Layers.FindLayerTopDown<CakeDoughLayer>().AddIngredientsMilliliters(cakeCreationData.RawDough.SubtractVolume(cakeVolume));

            return true;
        }

        /// <summary>
        /// Merges into the top dough layer when it is empty or when the incoming mix alone matches
        /// its recipe id; otherwise pushes a new dough layer on top. The match is judged on the
        /// incoming ingredients, not on the merged result.
        /// </summary>
        public static void AddIngredientsToCake(Cake cake, IReadOnlyDictionary<int, float> ingredients)
        {
            int mixedDoughLayerID = Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(ingredients);
            CakeDoughLayer cakeDoughLayer = cake.Layers.FindLayerTopDown<CakeDoughLayer>();
            if(cakeDoughLayer.IsEmpty || cakeDoughLayer.DoughID == mixedDoughLayerID)
            {
                cakeDoughLayer.AddIngredientsMilliliters(ingredients);
            }
            else
            {
                cakeDoughLayer = new CakeDoughLayer();
                cakeDoughLayer.AddIngredientsMilliliters(ingredients);
                cake.Layers.PushLayer(cakeDoughLayer);
            }
        }
    }
}
