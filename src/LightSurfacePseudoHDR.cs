/*
 * Estimates how strongly a surface lights the main camera's view from its distance and from the
 * angles between the camera, a normal point and a side point. Every instance sits in a static list
 * from Awake until OnDestroy. MaxIllumination takes the largest value over that list and treats
 * anything below 0.05 as 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LightSurfacePseudoHDR : MonoBehaviour
{
    public Transform normalStart;
    public Transform side;
    public Vector3 Normal => normalStart.forward;
    public float differenceFactor = 0.8f;
    public float size = 1f;
    public float intensityMultiplier = 1f;
    public float aspectRatio = 16/10f;
    static List<LightSurfacePseudoHDR> created = new List<LightSurfacePseudoHDR>();
    public static float MaxIllumination 
    {
        get
        {
            if (created.Count > 0)
            {
                float max = created.Max(x => x.Illumination);
                if (max < 0.05f)
                {
                    return 0f;
                }

                return max;
            }

            return 0f;

        }
    }

    void Awake() => created.Add(this);

    public float Illumination
    {
        get
        {
            Vector3 normalPosition = normalStart.position - Camera.main.transform.position;
            Vector3 cameraForward = Camera.main.transform.forward;

            if (Vector3.Dot(normalPosition, cameraForward) < 0f)
            {
                return 0f;
            }
            
            Vector3 sidePosition = side.position - Camera.main.transform.position;

            float cachedMultiplier = aspectRatio;
            
            // Y components are stretched by aspectRatio, 1.6 by default, before normalizing, so
            // vertical offsets weigh more in the angle terms.
            normalPosition.y *= cachedMultiplier;
            sidePosition.y *= cachedMultiplier;
            cameraForward.y *= cachedMultiplier;
            
            normalPosition.Normalize();
            sidePosition.Normalize();
            cameraForward.Normalize();

            // At 2 units from the camera with size 1, 2^1.8 is about 3.48, which is above 2, so it
            // becomes 2 + 1.48 × 3, about 6.45.
            float distance = Mathf.Clamp(Mathf.Pow((transform.position - Camera.main.transform.position).magnitude,1.8f),0f,100f) / size / size;

            if (distance > 2)
            {
                distance = 2+(distance-2)*3f;
            }

            // Each term is 1 minus the sine of the angle between two unit directions, so it is 1
            // when they are aligned or opposite.
            float normalCross = 1 - Vector3.Cross(normalPosition, sidePosition).magnitude;
            float cameraCross = 1 - Vector3.Cross(normalPosition, cameraForward).magnitude;
            
            cameraCross -= normalCross * differenceFactor;
            
            if (cameraCross < 0f)
            {
                return 0f;
            }
            
            // intensityMultiplier is applied after clamping, so the result can exceed 1.
            return Mathf.Clamp01(cameraCross * 10 / distance) * intensityMultiplier;
        }
    }
    void OnDestroy() => created.Remove(this);
}
