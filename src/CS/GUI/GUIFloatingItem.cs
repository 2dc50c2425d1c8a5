/*
 * Makes a UI element bob around the local position it had in Awake, adding a sine offset on each
 * axis every frame while ShouldAnimate is on. Turning animation off snaps it back and resets the
 * clock, so it restarts from phase zero. OnEnable picks a random speed factor on each enable so
 * that several items drift out of step.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace CS.GUI
{
    public class GUIFloatingItem : MonoBehaviour
    {
        [SerializeField, ReadOnly] private Vector3 startPosition;
        [SerializeField, ReadOnly] private Vector3 tempPosition;
        
        [FormerlySerializedAs("frequency")] [SerializeField] private float frequencyY = 1f;
        [SerializeField] private float frequencyX;
        [SerializeField] private float frequencyXOffset;
        [FormerlySerializedAs("amplitude")] [SerializeField] private float amplitudeY = 1f;
        [SerializeField] private float amplitudeX;
        [SerializeField] private bool randomizeFrequency = true;
        [SerializeField] private bool useUnscaledTime = false;
        [SerializeField] private float range = 1f;
        [SerializeField, ReadOnly] private float rand;
        private bool shouldAnimate;
        public bool ShouldAnimate
        {
            set
            {
                shouldAnimate = value;
                if (!shouldAnimate)
                {
                    transform.localPosition = startPosition;
                }
            }
        }
        private float time;

        private void Awake()
        {
            startPosition = transform.localPosition;
        }

        private void OnEnable()
        {
            if (randomizeFrequency)
            {
                // Integer Random.Range excludes the max, so this gives -1 or 0, and Mathf.Sign
                // maps 0 to 1, leaving mod as -1 or 1.
                var mod = Mathf.Sign(Random.Range(-1, 1));
                // With range 1, rand falls between 0.5 and about 3.14, or between -3.14 and -0.5
                // when mod is -1, which mirrors the motion.
                rand = Random.Range(0.5f * mod, Mathf.PI * mod * range);
            }
            else
                rand = 1f;
        }

        private void Update()
        {
            time += Time.deltaTime;
            
            if (!shouldAnimate)
            {
                // Zeroing here means y restarts at the start position, while x restarts at
                // sin(frequencyXOffset) times amplitudeX.
                time = 0f;
                return;
            }

            tempPosition = startPosition;
            tempPosition.y += Mathf.Sin(time * rand * frequencyY) * amplitudeY;
            tempPosition.x += Mathf.Sin(time * rand * frequencyX + frequencyXOffset) * amplitudeX;
            transform.localPosition = tempPosition;
        }
    }
}
