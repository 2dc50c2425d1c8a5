/*
 * Stores line segments passed to AddDrawEdge and, while the object is selected in the editor,
 * draws every stored segment as a gizmo line in one color picked at random for each instance on
 * Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pizza
{
    public class PizzaIngredientScoringDebug : MonoBehaviour
    {
        List<KeyValuePair<Vector3, Vector3>> edges = new List<KeyValuePair<Vector3, Vector3>>();
        private Color drawnColor;
        private void Awake()
        {
            drawnColor = Random.ColorHSV();
        }

        public void AddDrawEdge(Vector3 from, Vector3 to)
        {
            edges.Add(new KeyValuePair<Vector3, Vector3>(from, to));
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = drawnColor;
            foreach (var line in edges)
            {
                Gizmos.DrawLine(line.Key, line.Value);
            }
            // Sets the color back to white so gizmo drawing that runs afterwards does not pick up
            // this instance's color.
            Gizmos.color = Color.white;
        }
    }
}
