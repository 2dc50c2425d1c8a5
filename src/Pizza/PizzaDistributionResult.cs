/*
 * Scores how evenly ingredient positions are spread over a pizza, one slice at a time. A caller
 * feeds each slice to CalculateSlice. That method tallies an empty slice, a wrong ingredient
 * count, or an uneven spread, then returns. The totals are compared against
 * PizzaDistributionSuccessConditions to decide HasProperDistribution. GetDistributionConditions in
 * PizzaOrderIngredientScoringConstants selects those conditions by ingredient-type count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    public class PizzaDistributionResult
    {
        public int SlicesWithWrongNumberOfIngredients { get; private set; }
        public int NumberOfCutsWithExceededDistanceDeviation { get; private set; }

        private int NumberOfEmptyCuts { get; set; }

        /// <summary>
        /// Counts only the empty cuts beyond the allowance. With PossibleEmptyCuts 1 and 3 empty
        /// slices the result is 2. With 0 empty slices, Math.Max keeps it at 0.
        /// </summary>
        public int TotalNumberOfEmptyCuts
        {
            get { return Math.Max(0, NumberOfEmptyCuts - conditions.PossibleEmptyCuts); }
        }

        public int TotalNumberOfFailedCuts
        {
            get { return TotalNumberOfEmptyCuts + SlicesWithWrongNumberOfIngredients + NumberOfCutsWithExceededDistanceDeviation; }
        }

        /// <summary>
        /// Default conditions allow 0 failed cuts, so any single failure makes the distribution
        /// improper.
        /// </summary>
        public bool HasProperDistribution
        {
            get { return TotalNumberOfFailedCuts <= conditions.MaxNumberOfFailedCuts; }
        }

        private PizzaDistributionSuccessConditions conditions;

        public PizzaDistributionResult()
        {
            Init();
        }

        /// <summary>
        /// Init runs first and installs the default conditions. The assignment after it replaces
        /// them with the given ones.
        /// </summary>
        public PizzaDistributionResult(PizzaDistributionSuccessConditions conditionsToMeet)
        {
            Init();
            conditions = conditionsToMeet;
        }

        private void Init()
        {
            NumberOfEmptyCuts = 0;
            SlicesWithWrongNumberOfIngredients = 0;
            conditions = PizzaDistributionSuccessConditions.Default();
        }

        /// <summary>
        /// Each call adds at most one failure, checked in order: empty slice, then ingredient
        /// count, then spacing. An empty slice therefore never also counts as a count failure. The
        /// slice end is the start point rotated about centre by the angles (0, step, 0) through
        /// RotatePointAroundPivot.
        /// </summary>
        public void CalculateSlice(IEnumerable<Vector3> positions, Vector3 centre, Vector3 SliceStartPoint, float step)
        {
            var sliceEndPoint = SliceStartPoint.RotatePointAroundPivot(centre, new Vector3(0, step));

            int numberOfPositionsInsideSlice;
            bool hasAllLeastOnePosition = CheckDistributionForSlice(centre, SliceStartPoint, sliceEndPoint, positions,
                out numberOfPositionsInsideSlice);

            if (!hasAllLeastOnePosition)
            {
                NumberOfEmptyCuts++;
                return;
            }

            // The expected share is the total ingredient count divided by the number of slices
            // that step yields.
            if (!SliceIngredientsMarginMet(numberOfPositionsInsideSlice, positions.Count(), step,
                conditions.SliceIngredientsMargin))
            {
                SlicesWithWrongNumberOfIngredients++;
                return;
            }

            // The spacing check runs over every position passed in, not only those inside this
            // slice.
            if (!IsDistanceBetweenPositionsValid(positions.ToArray(), conditions.MaxIngredientsDistanceDeviation))
            {
                NumberOfCutsWithExceededDistanceDeviation++;
                return;
            }
        }

        /// <summary>
        /// Returns a result with no recorded cuts, so HasProperDistribution is true under the
        /// default conditions.
        /// </summary>
        public static PizzaDistributionResult Passed()
        {
            return new PizzaDistributionResult();
        }

        public string EDITOR_GetDebugLog()
        {
            return "";
        }

        /// <summary>
        /// For each position, finds the distance to its nearest other position and returns the mean
        /// of those distances. The pairwise scan is O(n²). With a single position, its nearest
        /// distance stays Single.MaxValue. The mean is then Single.MaxValue as well, so the
        /// deviation computed from it is 0.
        /// </summary>
        private static float GetAverageClosestDistance(Vector3[] positions, out float[] closestDistances)
        {
            float averageDistance = 0;
            int positionCount = positions.Count();
            closestDistances = new float[positionCount];

            for (int i = 0; i < positionCount; i++)
            {
                float closestDistance = Single.MaxValue;

                for (int j = 0; j < positionCount; j++)
                {
                    if (j != i)
                    {
                        float distance = Vector3.Distance(positions[i], positions[j]);

                        if (distance < closestDistance)
                        {
                            closestDistance = distance;
                        }
                    }
                }

                closestDistances[i] = closestDistance;
                averageDistance += closestDistance;
            }

            averageDistance /= positionCount;
            return averageDistance;
        }

        /// <summary>
        /// Returns the root-mean-square deviation of the distances from the average, which is their
        /// population standard deviation. For distances 1 and 3 with average 2, the result is
        /// sqrt((1 + 1) / 2) = 1.
        /// </summary>
        private static float GetSquaredSum(float[] distances, float averageDistance)
        {
            float sum = 0;
            int count = distances.Length;

            for (int index = 0; index < count; index++)
            {
                float squareDistance = Mathf.Pow(distances[index] - averageDistance, 2);
                sum += squareDistance;
            }

            return Mathf.Sqrt(sum / count);
        }

        /// <summary>
        /// Passes when the nearest-neighbour distances vary by no more than maxDeviation. A
        /// perfectly regular spread gives 0.
        /// </summary>
        private static bool IsDistanceBetweenPositionsValid(Vector3[] positions, float maxDeviation)
        {
            float averageDistance;
            float[] distances;

            averageDistance = GetAverageClosestDistance(positions, out distances);
            var value = GetSquaredSum(distances, averageDistance);

            return value <= maxDeviation;
        }

        private static bool CheckIfAnyHalfIsEmpty(int left, int right)
        {
            if (right == 0 || left == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Accepts a slice when its ingredient count lies within margin of an even share. With 12
        /// ingredients over 4 slices the share is 3, so a margin of 1 accepts 2 to 4.
        /// </summary>
        private static bool SliceIngredientsMarginMet(int numberOfIngredientsOnSlice, int sumOfIngredients, float sliceAngle, float margin)
        {
            int numberOfSlices;
            PizzaCompositionCheck.GetNumberOfSlices(sliceAngle, out numberOfSlices);

            float ingredientsPerSlice = sumOfIngredients * 1f / numberOfSlices;

            return numberOfIngredientsOnSlice >= ingredientsPerSlice - margin &&
                   numberOfIngredientsOnSlice <= ingredientsPerSlice + margin;
        }

        private static bool HalfsProportionExceeded(int left, int right, int maxDifference)
        {
            if (Mathf.Abs(left - right) <= maxDifference)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Counts positions that lie between the centre→start and centre→end edges. A position
        /// counts when it is on the right of the start edge and not on the right of the end edge,
        /// as judged by IsOnTheRightSideOfEdge. Returns whether at least one position was found.
        /// </summary>
        private bool CheckDistributionForSlice(Vector3 centre, Vector3 sliceStartPoint, Vector3 sliceEndPoint,
            IEnumerable<Vector3> positions, out int numberOfPositionsInsideSlice)
        {
            numberOfPositionsInsideSlice = 0;

            foreach (var ingredientPosition in positions)
            {
                if (centre.IsOnTheRightSideOfEdge(sliceStartPoint, ingredientPosition, true) &&
                    !centre.IsOnTheRightSideOfEdge(sliceEndPoint, ingredientPosition, false))
                {
                    numberOfPositionsInsideSlice++;
                }
            }

            return numberOfPositionsInsideSlice > 0;
        }
    }

    [Serializable]
    public class PizzaDistributionSuccessConditions
    {
        [SerializeField] private int maxNumberOfIngredients;
        [SerializeField] private int maxNumberOfFailedCuts;
        [SerializeField] private int possibleEmptyCuts;
        [SerializeField] private float sliceIngredientsMargin;
        [SerializeField] private float maxIngredientsDistanceDeviation;

        public int MaxNumberOfIngredients
        {
            get { return maxNumberOfIngredients; }
        }

        public int MaxNumberOfFailedCuts
        {
            get { return maxNumberOfFailedCuts; }
        }

        public int PossibleEmptyCuts
        {
            get { return possibleEmptyCuts; }
        }

        public float SliceIngredientsMargin
        {
            get { return sliceIngredientsMargin; }
        }

        public float MaxIngredientsDistanceDeviation
        {
            get { return maxIngredientsDistanceDeviation; }
        }

        /// <summary>
        /// MaxNumberOfIngredients is Int32.MaxValue, so these conditions cover any ingredient
        /// count. Every tolerance is zero.
        /// </summary>
        public static PizzaDistributionSuccessConditions Default()
        {
            var conditions = new PizzaDistributionSuccessConditions()
            {
                maxNumberOfFailedCuts = 0,
                maxIngredientsDistanceDeviation = 0,
                possibleEmptyCuts = 0,
                sliceIngredientsMargin = 0,
                maxNumberOfIngredients = Int32.MaxValue,
            };

            return conditions;
        }
    }
}
