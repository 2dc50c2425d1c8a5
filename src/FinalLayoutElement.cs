/*
 * Layout point that caches its material's texture and an id parsed from its GameObject name.
 */
using UnityEngine;

public class FinalLayoutElement : MonoBehaviour
{
    public Texture2D texture;
    public int ComponentIdItRepresents;
    public FinalLayoutAdditionalData properties;

    public int CastedID
    {
        get
        {
            if (_castedID < 0)
            {
                // TryParse writes 0 on failure, so a name like "abc" caches 0 while "12" caches
                // 12; only negative results are parsed again.
                int.TryParse(this.name, out _castedID);
            }
            return _castedID;
        }
    }

    int _castedID = -1;

    void Awake()
    {
        texture = (Texture2D)GetComponent<Renderer>().sharedMaterial.mainTexture;
    }
}
