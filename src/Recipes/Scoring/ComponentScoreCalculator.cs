/*
 * Scores one dish component against the contents of a container. Each real and virtual product
 * part is matched to a quality requirement and scored for thermal, taste, technical and
 * temperature quality. The per-category sums are divided by summed weights, the technical score is
 * cut for quantities off target, and the four categories are combined using the component's
 * weights. Requirements that no product meets get failing entries. The result is finished by
 * ComponentDetailedScore.CalculateMistakes, which takes the missing-product list, followed by
 * SetBasicData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;
using WI;

namespace Recipes.Scoring
{
    public static class ComponentScoreCalculator
    {
        /// <summary>
        /// Quantity ratios below this lower the technical score; for example, 95 found of 100
        /// wanted gives 0.95, so no penalty applies.
        /// </summary>
        private static float acceptableAmoutRatio = 0.9f;

        public static ComponentDetailedScore GetComponentQualityScore(DishComponentData dishcomponent, Container container, bool modifyScores = false, List<int> ignoredProducts = null)
        {
            var detailScore = new ComponentDetailedScore(dishcomponent);

            ComponentScoreData scoreData = new ComponentScoreData(dishcomponent);
            float thermalWeight = 0;
            float tasteWeight = 0;
            float technicalWeight = 0;
            float temperatureWeight = 0;

            // Real parts contribute their stats and virtual parts add stats of their own, so a
            // virtual stat has no owning ProductPart.
            List<ProductPart> allProducts = container.GetPartsRecursive();
            IEnumerable<ProductPartStats> allProductStats = allProducts.Select(product => product.stats).Concat(container.GetVirtualPartsRecursive());

            Dictionary<int, TwoFloats> productsIdToQuantitys = new Dictionary<int, TwoFloats>();
            foreach (var productStats in allProductStats)
            {
                if (productStats == null)
                    continue;

                // The != between two booleans is an exclusive or. A requirement matches when the
                // product is its main ID or one of its alternatives, but not both. Only the first
                // matching requirement is used, and products with no match are skipped.
                var productRequirement = dishcomponent.qualityRequirements.Where(q => (q.productID == productStats.productID) != q.alternativeProductsID.Contains(productStats.productID)).FirstOrDefault();

                if(productRequirement == null)
                    continue;

                ProductDetailedScore productDetailedScore = new ProductDetailedScore(productStats.productID, productStats.quantity);

                // Finds the real part that owns these stats by reference. For virtual stats this
                // is null, so the skewer check below is skipped.
                ProductPart ownerProduct = allProducts.Where(x => x.stats == productStats).FirstOrDefault();

                ComponentDetailedScore.WorstTechnic badTechnicProducts;
                string logThermal;
                productDetailedScore.SetThermalInfo(productStats.GetThermalScore(productRequirement, out badTechnicProducts, out logThermal));
                scoreData.finalThermalScore += productDetailedScore.ThermalDetails.Score;
                detailScore.ThermalLog += logThermal;
                thermalWeight += productDetailedScore.ThermalDetails.ScoreWeight;

                if(badTechnicProducts != null)
                    detailScore.BadThermals.Add(badTechnicProducts);

                List<ComponentDetailedScore.WorstTaste> worstTastes;
                string logTaste;
                // The taste score takes the thermal score computed just above, so thermal must be
                // scored first.
                productDetailedScore.SetTasteInfo(productStats.GetTasteScore(productRequirement, productDetailedScore.ThermalDetails.Score, ignoredProducts, out worstTastes, out logTaste));
                scoreData.finalTasteScore += productDetailedScore.TasteDetails.Score;
                tasteWeight += productDetailedScore.TasteDetails.ScoreWeight;
                detailScore.BadTastes.AddRange(worstTastes);
                detailScore.TasteLog += logTaste;

                ComponentDetailedScore.WorstTechnic badTechnicProduct;
                string logTechnical;
                productDetailedScore.SetTechnicalnfo(productStats.GetTechnicalScore(productRequirement, out badTechnicProduct, out logTechnical));
                scoreData.finalTechnicalScore += productDetailedScore.TechnicalDetails.Score;
                technicalWeight += productDetailedScore.TechnicalDetails.ScoreWeight;
                detailScore.TechnicalLog += logTechnical;

                if (badTechnicProduct != null)
                    detailScore.BadTechincs.Add(badTechnicProduct);
                
                // Only requirements with a technical weight feed the quantity check. The pair's
                // first member sums technical scores and the second sums quantities per product
                // ID, so repeated parts of one product add up.
                if(productRequirement.technicalWeight != 0)
                {
                    if (!productsIdToQuantitys.ContainsKey(productStats.productID))
                        productsIdToQuantitys.Add(productStats.productID, new TwoFloats(0, 0));

                    productsIdToQuantitys[productStats.productID].AddValues(productDetailedScore.TechnicalDetails.Score, productStats.quantity);
                }
                
                if(ownerProduct != null && productRequirement.spearOnSkewer)
                {
                    if (ownerProduct.OwnerSkewer == null)
                    {
                        // A product that must be on a skewer but is not keeps only Score ×
                        // multiplier in the sum; with a multiplier of 0.25, a score of 0.8 loses
                        // 0.6.
                        scoreData.finalTechnicalScore -= productDetailedScore.TechnicalDetails.Score * (1 - Constants.Me.multiplierOnMissingSkewerInProduct);
                    }
                }
                
                ComponentDetailedScore.WorstTemperature badTemperatureProduct;
                string logTemperature;
                productDetailedScore.SetTemperatureInfo(productStats.GetTemperatureScore(productRequirement, out badTemperatureProduct, out logTemperature));
                scoreData.finalTemperatureScore += productDetailedScore.TemperatureDetails.Score;
                temperatureWeight += productDetailedScore.TemperatureDetails.ScoreWeight;
                if (badTemperatureProduct != null)
                    detailScore.BadTemperatures.Add(badTemperatureProduct);
                detailScore.TemperatureLog += logTemperature;

                detailScore.productsDetails.Add(productDetailedScore);
            }

            // Adds a failing zero-quantity entry for every requirement that no scored product
            // matched, using the same exclusive-or rule.
            foreach (DishComponentQualityRequirements dishRequirement in dishcomponent.qualityRequirements)
            {            
                // Compared by main ID or an alternative, matching the rule used when reading the
                // products above.
                if(!detailScore.productsDetails.Any(detail => (detail.ProductID == dishRequirement.productID) != dishRequirement.alternativeProductsID.Contains(detail.ProductID)))
                {
                    ProductDetailedScore productDetailedScore = new ProductDetailedScore(dishRequirement.productID, 0);
                    productDetailedScore.FailAll(dishRequirement);
                    detailScore.productsDetails.Add(productDetailedScore);
                }
            }

            // Each category becomes its summed scores divided by its summed weights, so 1.5 over 2
            // gives 0.75; with zero weight the raw sum is kept.
            scoreData.finalThermalScore = (thermalWeight > 0f) ? scoreData.finalThermalScore / thermalWeight : scoreData.finalThermalScore;
            scoreData.finalTasteScore = (tasteWeight > 0f) ? scoreData.finalTasteScore / tasteWeight : scoreData.finalTasteScore;
            scoreData.finalTechnicalScore = (technicalWeight > 0f) ? scoreData.finalTechnicalScore / technicalWeight : scoreData.finalTechnicalScore;
            scoreData.finalTemperatureScore = (temperatureWeight > 0f) ? scoreData.finalTemperatureScore / temperatureWeight : scoreData.finalTemperatureScore;

            bool isUnfortunate = false;
            foreach (KeyValuePair<int, TwoFloats> ProductKeyValue in productsIdToQuantitys)
            {
                // First cannot fail here, because every key was added only after the same rule had
                // found a requirement.
                var quantityFromRequirements = dishcomponent.qualityRequirements.First(p => (ProductKeyValue.Key == p.productID) != p.alternativeProductsID.Contains(ProductKeyValue.Key)).targetQuantity;
                float qunatityFromProduct = ProductKeyValue.Value.Value;
                float quantityDifference = quantityFromRequirements - qunatityFromProduct;
                if (quantityDifference != 0)
                {
                    float ratioOfScore = 0f;
                    // For too much, the ratio is target over found, so 100 wanted and 200 found
                    // gives 0.5. For too little it is found over target, which also flags the
                    // component when it falls below SatisfyingProductsQuantityRatio.
                    if(quantityDifference < 0)
                    {
                        ratioOfScore = Mathf.Abs(quantityFromRequirements / qunatityFromProduct);
                        
                    }
                    else
                    {
                        ratioOfScore = Mathf.Abs(qunatityFromProduct / quantityFromRequirements);
                        if (ratioOfScore < Constants.Me.SatisfyingProductsQuantityRatio)
                            isUnfortunate = true;
                    }
                    if(ratioOfScore < acceptableAmoutRatio)
                    {
                        detailScore.TechnicalLog += "\nInappropriate quantity of " + Localization.Get("product_" + ProductKeyValue.Key) + ". Desired: " + quantityFromRequirements + " found: " + qunatityFromProduct;
                        detailScore.TechnicalLog += "\nUsing score ratio: " + ratioOfScore;
                        // Each off-target product multiplies the technical score again, so two
                        // products at 0.5 leave a quarter. A quantity mistake with that ratio as
                        // its score is also recorded.
                        scoreData.finalTechnicalScore *= ratioOfScore;
                        var quantityTechMistake = new ComponentDetailedScore.WorstTechnic { Id = ProductKeyValue.Key, BadTech = new ComponentDetailedScore.BadTechnicDetails() { UsedBadAmoutOfProductValue = ratioOfScore},  Score = ratioOfScore, ScoreWeight = 1 };
                        detailScore.BadTechincs.Add(quantityTechMistake);
                    }
                }
            }

            // The fame adjustment and the weighted combination happen after all per-category
            // penalties.
            CalculateComponentFinalScores(dishcomponent, scoreData, modifyScores);
            
            if (isUnfortunate)
            {
                // When too little of a product was found, the final score may not exceed the lower
                // of the technical and thermal scores. A category with zero weight counts as 1, so
                // it imposes no cap.
                float technicalScoreRatio = dishcomponent.technicalScoreWeight > 0 ? scoreData.finalTechnicalScore : 1;
                float thermalScoreRatio = dishcomponent.thermalScoreWeight > 0 ? scoreData.finalThermalScore : 1;
                scoreData.finalScore = Mathf.Clamp(scoreData.finalScore, 0f, technicalScoreRatio < thermalScoreRatio ? technicalScoreRatio : thermalScoreRatio);
            }
            
            detailScore.CalculateMistakes(scoreData, GetListOfMissingProducts(dishcomponent, container));
            detailScore.SetBasicData(scoreData);
            return detailScore;
        }

        /// <summary>
        /// Per-product accumulator used only by the quantity check.
        /// </summary>
        private class TwoFloats : SerializablePair<float, float>
        {
            public TwoFloats(float X, float Y)
            {
                key = X;
                value = Y;
            }

            public void AddValues(float X, float Y)
            {
                key += X;
                value += Y;
            }
        }

        /// <summary>
        /// Optionally lowers each category by fame level, then sets finalScore to the four
        /// categories averaged by the component's weights. For example, taste 0.8 at weight 3 and
        /// technical 0.4 at weight 1, with the others at 0, gives (2.4 + 0.4) / 4 = 0.7. With all
        /// weights zero, finalScore is left unchanged and false is returned.
        /// </summary>
        private static bool CalculateComponentFinalScores(DishComponentData componentData, ComponentScoreData componentScore, bool modifyScores = false)
        {
            if(modifyScores)
            {
                componentScore.finalTasteScore = ModifyScoreByPlayerFameLevel(componentScore.finalTasteScore, PlayerStats.Me.fameLevel);
                componentScore.finalThermalScore = ModifyScoreByPlayerFameLevel(componentScore.finalThermalScore, PlayerStats.Me.fameLevel);
                componentScore.finalTechnicalScore = ModifyScoreByPlayerFameLevel(componentScore.finalTechnicalScore, PlayerStats.Me.fameLevel);
                componentScore.finalTemperatureScore = ModifyScoreByPlayerFameLevel(componentScore.finalTemperatureScore, PlayerStats.Me.fameLevel);
            }
            
            float totalWeight = componentData.thermalScoreWeight + componentData.tasteScoreWeight + componentData.technicalScoreWeight + componentData.temperatureScoreWeight;
            if (totalWeight != 0)
            {
                componentScore.finalScore = (componentScore.finalTasteScore * componentData.tasteScoreWeight + componentScore.finalThermalScore * componentData.thermalScoreWeight + componentScore.finalTechnicalScore * componentData.technicalScoreWeight + componentScore.finalTemperatureScore * componentData.temperatureScoreWeight) / totalWeight;
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// A score under 0.5 plus 0.1 per fame level (0.9 at level 5) is multiplied by score +
        /// 0.12. At level 2 the limit is 0.7, so 0.6 becomes 0.6 × 0.72 = 0.432 while 0.8 is
        /// unchanged. Scores of 0.88 or more are never lowered.
        /// </summary>
        private static float ModifyScoreByPlayerFameLevel(float score, float playerFameLevel)
        {
            if(score < 0.5f + (playerFameLevel == 5f ? 0.4f : playerFameLevel * 0.1f))
            {
                score *= score >= 0.88f ? 1f : score + 0.12f;
            }

            return score;
        }

        /// <summary>
        /// Lists requirements with no matching part, each with Score 0, weight 1 and
        /// MissingProductValue -0.01. Real parts are matched by the exclusive-or rule on main and
        /// alternative IDs, and virtual parts by the main ID only.
        /// </summary>
        public static List<ComponentDetailedScore.WorstTechnic> GetListOfMissingProducts(DishComponentData dcd, Container container)
        {
            var worst = new List<ComponentDetailedScore.WorstTechnic>();
            foreach(var item in dcd.qualityRequirements)
            {
                if (!container.GetPartsRecursive().Any(x => (x.ID == item.productID) != item.alternativeProductsID.Contains(x.ID)) && !container.GetVirtualPartsRecursive().Any(x => x.productID == item.productID))
                    worst.Add(new ComponentDetailedScore.WorstTechnic() { BadTech = new ComponentDetailedScore.BadTechnicDetails() { MissingProductValue = -0.01f }, Id = item.productID, Score = 0, ScoreWeight = 1 });
            }
            return worst;
        }
    }
}
