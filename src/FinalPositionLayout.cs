/*
 * Builds a lookup of layout points from child transforms. Initialize groups children whose names
 * parse as integers into one list per number and attaches the matching FinalLayoutAdditionalData
 * from the same GameObject. It strips those children's Renderer and MeshFilter so only the
 * transforms remain. A non-numeric child carrying RepresentationOfFinalPositionLayout is
 * initialized with the recipe and kept as representation. layoutPositions is null until Initialize
 * has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class FinalPositionLayout : MonoBehaviour
{
    internal class Pair
    {
        internal Transform transform;
        internal Texture2D texture;
    }

    Dictionary<int, List<FinalLayoutElement>> layoutPositions;
    public Dictionary<int, FinalLayoutAdditionalData> additionals = new Dictionary<int, FinalLayoutAdditionalData>();
    public RepresentationOfFinalPositionLayout representation;

    Recipe recipe;

    void Awake()
    {
    }

    public void Initialize(Recipe r)
    {
        layoutPositions = new Dictionary<int, List<FinalLayoutElement>>();
        recipe = r;

        // Entries are keyed by targetComponent, so of two components with the same target only the
        // later one is kept. The dictionary is not cleared, so repeated calls overwrite matching
        // keys.
        foreach (var a in GetComponents<FinalLayoutAdditionalData>())
        {
            additionals[a.targetComponent] = a;
        }

        // Children named "3", "3" and "7" give {3: two elements, 7: one element}; several children
        // may share a number.
        foreach (Transform t in transform)
        {
            int trans = 0;
            if (int.TryParse(t.name, out trans))
            {
                if (!layoutPositions.ContainsKey(trans))
                    layoutPositions.Add(trans, new List<FinalLayoutElement>());

                var addComp = t.GetComponent<FinalLayoutElement>();

                layoutPositions[trans].Add(addComp);
                if (additionals.ContainsKey(trans))
                {
                    addComp.properties = additionals[trans];
                }

                if (t.GetComponent<Renderer>())
                    t.GetComponent<Renderer>().enabled = false;

                // The renderer is hidden, then both components are removed at once rather than at
                // the end of the frame.
                Component.DestroyImmediate(t.GetComponent<Renderer>());
                Component.DestroyImmediate(t.GetComponent<MeshFilter>());
            }
            else
            {
                var comp = t.GetComponent<RepresentationOfFinalPositionLayout>();
                if (comp)
                {
                    comp.Initialize(r, this);
                    representation = comp;
                }
            }
        }
    }

    float GetPointsFromElement(Vector3 position, FinalLayoutElement p)
    {
        var localPos = p.transform.InverseTransformPoint(position) + new Vector3(0.5f, 0.5f, 0.5f);

        float x = localPos.x;
        float y = localPos.y;

        int resolution = 128;
        int pixelX = -1;
        int pixelY = -1;
        if (x >= 0f && x < 1f)
            pixelX = Mathf.FloorToInt(x * resolution);
        if (y >= 0f && y < 1f)
            pixelY = Mathf.FloorToInt(y * resolution);

        if (pixelX != -1)
        {

        }
        return 0f;
    }

    public void ShowLayout(int id)
    {
    }

    public void HideLayouts()
    {
    }
}
