/*
 * Measures how evenly decoration products are spread on a pizza by sweeping angular slices around
 * its center. CheckProductsComposition picks success conditions from the configured scoring
 * constants based on the number of products. It then rotates a start point around the vertical
 * axis in angleStep increments, and the result records each slice from the product positions. An
 * optional second sweep, shifted by half a step, adds a full second set of slices into the same
 * result.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    public class PizzaCompositionCheck
    {
        public static bool GetNumberOfSlices(float angleStep, out int numberOfSlices)
        {
            // 15 degrees gives 24 slices and true; 7 degrees gives 51 slices and false, because
            // 360 % 7 is 3.
            numberOfSlices = (int)(360 / angleStep);
            return 360 % angleStep == 0;
        }

        public static PizzaDistributionResult CheckProductsComposition(Vector3 center, Vector3 forward, IEnumerable<IPizzaDecorationProduct> ingredients, float angleStep = 15f, bool performSecondCheckWithOffset=true)
        {
            var ingNum = ingredients.Count();
            var startingPoint = GetStartingPoint(center, forward);

            return CheckCompositionOfParticularIDProducts(
                Game.Configurations.Pizza.Constants.PizzaIngredientsScoringConstants.GetDistributionConditions(ingNum),
                ingredients.Select(data => data.ProductGameObject.transform.position),
                startingPoint, center, angleStep,
                performSecondCheckWithOffset);
        }

        private static Vector3 GetStartingPoint(Vector3 from, Vector3 forward)
        {
            // The start point lies 2 units from the center, opposite forward, so the first slice
            // edge points away from the pizza's forward.
            var startingForward = -forward * 2;
            var startingPoint = startingForward + from;
            
            return startingPoint;
        }

        private static void ProcessCuts(PizzaDistributionResult resultToWriteInto, IEnumerable<Vector3> positions, int numberOfCuts, Vector3 startingPoint, Vector3 centre,
            float step)
        {
            for (var i = 0; i < numberOfCuts; i++)
            {
                var currentAngle = i * step;
                
                // Rotates the start point about the Y axis through the center by i * step degrees;
                // with a step of 15 the edges fall at 0, 15, ... 345.
                var p = startingPoint.RotatePointAroundPivot(centre, new Vector3(0, currentAngle, 0));
                resultToWriteInto.CalculateSlice(positions, centre, p, step);
            }
        }
        
        static PizzaDistributionResult CheckCompositionOfParticularIDProducts(PizzaDistributionSuccessConditions pizzaDistributionSuccessCondition, IEnumerable<Vector3> positions, Vector3 startingPoint, Vector3 centre, float step, bool checkWithOffset)
        {
            var result = new PizzaDistributionResult(pizzaDistributionSuccessCondition);
            
            // Only the slice count is used; with 7 degrees, 51 slices sweep 357 of the 360
            // degrees.
            GetNumberOfSlices(step, out int numberOfCuts);
            ProcessCuts(result, positions, numberOfCuts, startingPoint, centre, step);

            if (checkWithOffset)
            {
                // Half-step offset: with 15 degrees the second sweep's edges fall at 7.5, 22.5,
                // and so on, doubling the slices recorded.
                var secondCheckStartingPoint = startingPoint.RotatePointAroundPivot(centre, new Vector3(0f, step / 2, 0f));
                ProcessCuts(result, positions, numberOfCuts, secondCheckStartingPoint, centre, step);
            }

            return result;
        }
    }
}
