/*
 * Editor gizmo overlay for a line cream component on the same object. It draws the recorded path
 * points as white lines and marks the first point with a red cube once there are at least two
 * points. It also marks the last world-space point of the spline with a green cube. Nothing is
 * drawn until Awake has cached the component.
 */
using Dreamteck.Splines;
using UnityEngine;

namespace Baking.Cream
{
    /// <summary>
    /// RequireComponent makes Unity add a LineCreamComponent, so GetComponent in Awake finds one.
    /// </summary>
    [RequireComponent(typeof(LineCreamComponent))]
    public class DebugLineCreamComponent : MonoBehaviour
    {
        private LineCreamComponent lineCreamComponent;

        private void Awake()
        {
            lineCreamComponent = GetComponent<LineCreamComponent>();
        }

        private void OnDrawGizmos()
        {
            if (lineCreamComponent == null)
                return;

            if (lineCreamComponent.PointsCollection != null)
            {
                for (int i = 0; i < lineCreamComponent.PointsCollection.Count; i++)
                {
                    if (i > 1)
                    {
                        Gizmos.color = Color.white;
                        Gizmos.DrawLine(lineCreamComponent.PointsCollection[i], lineCreamComponent.PointsCollection[i - 1]);
                    }
                }

                if (lineCreamComponent.PointsCollection.Count > 1)
                {
                    Gizmos.color = Color.red;
                    Gizmos.DrawWireCube(lineCreamComponent.PointsCollection[0], new Vector3(0.2f, 0.2f, 0.2f));
                }
            }

            if (lineCreamComponent.SplineComputer != null)
            {
                SplineComputer splineComputer = lineCreamComponent.SplineComputer;
                // Points are read in world space so the marker lines up with the scene rather than
                // with the spline's local frame.
                SplinePoint[] points = splineComputer.GetPoints(SplineComputer.Space.World);

                if (points.Length > 0)
                {
                    SplinePoint lastPoint = points[points.Length - 1];
                    Gizmos.color = Color.green;
                    Gizmos.DrawWireCube(lastPoint.position, new Vector3(0.2f, 0.2f, 0.2f));
                }
            }
        }
    }
}
