/*
 * Serializable record of a registered PaintData: its id, hierarchy path and scene name, all
 * read-only after construction.
 */
using UnityEngine;

[System.Serializable]
public class PaintingData
{
    [SerializeField]
    private int id;

    [SerializeField]
    private string path;

    [SerializeField]
    private string scene;

    public int Id => id;
    public string Path => path;
    public string Scene => scene;

    public PaintingData(int id, string path, string scene)
    {
        this.id = id;
        this.path = path;
        this.scene = scene;
    }
}
