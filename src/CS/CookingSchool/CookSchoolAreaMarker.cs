/*
 * Bobs its model between minY and maxY and spins it about Y, in edit mode too, using unscaled time
 * so that Time.timeScale has no effect.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    [ExecuteInEditMode]
    public class CookSchoolAreaMarker : MonoBehaviour
    {

        [Header("Movement params")]
        [SerializeField]
        private Transform model;
        [SerializeField]
        private bool
            moveY = true;

        [SerializeField]
        private float
            minY = 0.2f,
            maxY = 0.6f,
            speedY = 2f;

        [SerializeField]
        private bool
            rotateY = true;

        [SerializeField]
        private float
            rotateSpeedY = 2f;

        void Start()
        {
            if (model == null)
            {
                // Falls back to the first child when no model is assigned.
                model = transform.GetChild(0);
            }
        }

        // Update is called once per frame
        void Update()
        {

            if (moveY)
            {
                // The height is the midpoint plus the half-range times a sine: with 0.2 and 0.6 it
                // swings between 0.2 and 0.6 around 0.4, while x and z stay zero.
                model.localPosition = new Vector3(0, (maxY - minY) * 0.5f * Mathf.Sin(Time.unscaledTime * speedY) + minY + (maxY - minY) * 0.5f);
            }

            if (rotateY)
            {
                // rotateSpeedY is taken as radians per second and converted to degrees.
                model.localEulerAngles += new Vector3(0, Time.unscaledDeltaTime * rotateSpeedY * Mathf.Rad2Deg);
            }
        }
    }
}
