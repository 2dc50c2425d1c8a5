/*
 * Places a list of transforms evenly on a circle in the local XZ plane and turns each one to face
 * this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class PutInShapeAddon : MonoBehaviour
{
    public float Radius = .25f;
    public List<Transform> ToSet;

    [ContextMenu("Set in Circle")]
    public void SetInCircle()
    {
        // With N = count/π, the angle 2i/N equals 2πi/count; for 4 items this gives 0, π/2, π and
        // 3π/2.
        float N = ToSet.Count / Mathf.PI;
        for (int i = 0; i < ToSet.Count; i++)
        {
            ToSet[i].transform.localPosition = new Vector3(Radius * Mathf.Cos(2 * i / N), 0, Radius * Mathf.Sin(2 * i / N));
            ToSet[i].LookAt(gameObject.transform);
        }
    }
}
