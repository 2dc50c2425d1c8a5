/*
 * Serialized tuning values for a mixing minigame, created as an asset from the Unity Create menu
 * under Sushi and read only through get-only properties. Units and valid ranges are not checked
 * here.
 */
using UnityEngine;

namespace Sushi.Minigames
{
    [CreateAssetMenu(fileName = "BasicMixMinigameConfig", menuName = "Sushi/Basic Mix Minigame Config")]
    public class BasicMixMinigameConfig : ScriptableObject
    {
        [SerializeField] private int circleSegmentCount;
        [SerializeField] private float processedSegmentsCompletePercentage;
        [SerializeField] private float spoonRotationSpeed;
        [SerializeField] private float idlingAmplitude;
        [SerializeField] private float idlingFrequency;
        [SerializeField] private float moveSpeed;

        public int CircleSegmentCount => circleSegmentCount;
        public float ProcessedSegmentsCompletePercentage => processedSegmentsCompletePercentage;
        public float SpoonRotationSpeed => spoonRotationSpeed;
        public float IdlingAmplitude => idlingAmplitude;
        public float IdlingFrequency => idlingFrequency;
        public float MoveSpeed => moveSpeed;
    }
}
