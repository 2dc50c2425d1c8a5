/*
 * Holds a path and file name on an object that has a MeshFilter.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
public class SaveMeshToAsset : MonoBehaviour
{
    public string path;
    public string fileName;
}
