/*
 * Controls a sauce ladle's look. A serialized collection holds one fill mesh per state, and the
 * fill methods enable at most one of them to match the current weight or pizza size, hiding all of
 * them when the ladle is empty. UpdateMaterial tints every fill mesh with a sauce-specific
 * material, while MoveTo and SmoothRotateTo pose the ladle object. Awake clears the ladle so each
 * fill mesh starts hidden.
 */
using System.Linq;
using UnityEngine;

namespace Pizza.Decoration
{
    public class PizzaDecorationLadleComponent : MonoBehaviour
    {
        [SerializeField]
        GameObject pizzaSauceLadle;

        [SerializeField]
        Transform pizzaSauceLadleDefaultTransform;

        [SerializeField]
        PizzaDecorationLadleSauceStatesCollection ladleStatesDatas;

        public GameObject PizzaSauceLadle => pizzaSauceLadle;
        public Transform PizzaSauceLadleDefaultTransform => pizzaSauceLadleDefaultTransform;
        public PizzaDecorationLadleSauceStatesCollection LadleStatesDatas => ladleStatesDatas;
        public float GramsWeight { get; private set; }

        private void Awake()
        {
            ClearLadle();
        }

        public void UpdateMaterial(PizzaSauceStats pizzaSauceStats)
        {
            var pizzaSauceExternalRecipeData = Game.Configurations.Pizza.Sauce.GetPizzaSauceResourcesDataByRecipeID(pizzaSauceStats.RecipeID);
            if (pizzaSauceExternalRecipeData == null)
            {
                return;
            }

            var loadedMaterial = Game.AssetBundles.LoadAsset<Material>(pizzaSauceExternalRecipeData.AssetBundlePath, pizzaSauceExternalRecipeData.AssetBundleMaterialForSauceInLadleName);
            if (loadedMaterial == null)
            {
                return;
            }

            // Copying the loaded asset lets the colour be set without changing the shared material
            // from the asset bundle, and this one copy is then shared by every fill mesh. Missing
            // recipe data or a missing material leaves the current material unchanged.
            var tempMaterial = new Material(loadedMaterial);
            tempMaterial.color = pizzaSauceStats?.FluidColorData.EvaluateColor() ?? default;
            LadleStatesDatas.SetMaterial(tempMaterial);
        }

        /// <summary>
        /// A weight of zero or less clears the ladle. A weight exactly equal to a state's
        /// VolumeCapacity shows that state; any other weight falls back to the nearest state.
        /// </summary>
        public void UpdateFillVolume(float gramsWeight)
        {
            GramsWeight = gramsWeight;

            if (GramsWeight > 0)
            {
                if (LadleStatesDatas.DataCollection.Any(value => value.VolumeCapacity == GramsWeight))
                {
                    foreach (var ladleStatesData in LadleStatesDatas.DataCollection)
                    {
                        ladleStatesData.FillMeshObject.SetActive(false);
                    }

                    LadleStatesDatas.GetFillMeshObjectByGramsWeight(gramsWeight)?.SetActive(true);
                }
                else
                {
                    SetActiveFillMeshByClosestGramsWeight(gramsWeight);
                }
            }
            else
            {
                ClearLadle();
            }
        }

        /// <summary>
        /// Here the weight only decides between empty and filled, and the mesh is picked by pizza
        /// size. If no state has that size, all meshes stay hidden while GramsWeight stays
        /// positive.
        /// </summary>
        public void UpdateFillVolume(float gramsWeight, PizzaSize pizzaSize)
        {
            GramsWeight = gramsWeight;

            if (GramsWeight > 0)
            {
                foreach (var ladleStatesData in LadleStatesDatas.DataCollection)
                {
                    ladleStatesData.FillMeshObject.SetActive(false);
                }

                LadleStatesDatas.GetFillMeshObjectByPizzaSize(pizzaSize)?.SetActive(true);
            }
            else
            {
                ClearLadle();
            }
        }

        /// <summary>
        /// Picks the state closest to the weight, so with states 50, 100 and 150 a weight of 120
        /// picks 100. On a tie the later state wins because the comparison is strict, so 125 picks
        /// 150. Aggregate throws on an empty collection.
        /// </summary>
        void SetActiveFillMeshByClosestGramsWeight(float gramsWeight)
        {
            var closestState = LadleStatesDatas.DataCollection.Aggregate((x, y) =>
                Mathf.Abs(x.VolumeCapacity - gramsWeight) < Mathf.Abs(y.VolumeCapacity - gramsWeight) ?
                    x : y);

            foreach (var ladleStatesData in LadleStatesDatas.DataCollection)
            {
                ladleStatesData.FillMeshObject.SetActive(false);
            }

            LadleStatesDatas.GetFillMeshObjectByGramsWeight(closestState.VolumeCapacity)?.SetActive(true);
        }

        public void ClearLadle()
        {
            GramsWeight = 0;

            foreach (var ladleStatesData in LadleStatesDatas.DataCollection)
            {
                ladleStatesData.FillMeshObject.SetActive(false);
            }
        }

        /// <summary>
        /// Copies both position and rotation from the given transform; null is ignored.
        /// </summary>
        public void MoveTo(Transform transform)
        {
            if (transform == null)
            {
                return;
            }

            PizzaSauceLadle.transform.position = transform.position;
            PizzaSauceLadle.transform.rotation = transform.rotation;
        }

        /// <summary>
        /// Each call slerps a fraction deltaTime × interpolationRatio of the way, so at 0.02 s with
        /// ratio 10 it closes 20 percent of the remaining angle. The eased turn is skipped when the
        /// direction is within the threshold of straight down. instantRotation snaps to the look
        /// rotation in any case.
        /// </summary>
        public void SmoothRotateTo(Vector3 target, float interpolationRatio = 10f, float updateRotationThreshold = 0.0001f, bool instantRotation = false)
        {
            var direction = (target - PizzaSauceLadle.transform.position).normalized;
            var lookRotation_ = Quaternion.LookRotation(direction);

            if (Vector3.Distance(direction, -Vector3.up) > updateRotationThreshold)
            {
                PizzaSauceLadle.transform.rotation = Quaternion.Slerp(PizzaSauceLadle.transform.rotation, lookRotation_, Time.deltaTime * interpolationRatio);
            }

            if (instantRotation)
            {
                PizzaSauceLadle.transform.rotation = lookRotation_;
            }
        }
    }
}
