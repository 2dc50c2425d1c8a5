/*
 * Holds a renderer and two materials; the Get context-menu command fills in the renderer and
 * records its shared material as original.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class ChangeMaterialBeforeBake : MonoBehaviour
{
    public Material original, toChange;

    public Renderer rend;

    [ContextMenu("Get")]
    public void Get()
    {
        rend = GetComponent<Renderer>();
        original = rend.sharedMaterial;
    }
}
