/*
 * ProductPart that stores two Inspector values with read-write properties: a next form ID, -1 by
 * default, and a detach-blocking flag, true by default.
 */
using UnityEngine;

public class CannedProductPart : ProductPart
{
    [Header(nameof(CannedProductPart))]
    [SerializeField] private int nextProductPartFormId = -1;
    [SerializeField] private bool isDetachingBlocked = true;
    
    public int NextProductPartFormId
    {
        get { return nextProductPartFormId; }
        set { nextProductPartFormId = value; }
    }
    
    public bool IsDetachingBlocked
    {
        get { return isDetachingBlocked; }
        set { isDetachingBlocked = value; }
    }
}
