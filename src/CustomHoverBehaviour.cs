/*
 * Holds inspector-set hover settings (a cursor, and flags for showing the cursor and blocking
 * shooting) and exposes them only through read-only properties.
 */
using UnityEngine;

public class CustomHoverBehaviour : MonoBehaviour
{
    [SerializeField]
    private CustomCursor desiredCursor;
    public CustomCursor DesiredCursor
    {
        get
        {
            return desiredCursor;
        }
    }
    [SerializeField]
    private bool showCursor;
    public bool ShowCursor
    {
        get
        {
            return showCursor;
        }
    }
    [SerializeField]
    private bool blockShooting;
    public bool BlockShooting
    {
        get
        {
            return blockShooting;
        }
    }
}
