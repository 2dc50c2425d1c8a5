using UnityEngine;

/// <summary>
/// Base class for items sold in the shop for standard money, each shown with its own icon.
/// </summary>
public abstract class ShopStandardItem : ScriptableObject
{
    public abstract Sprite PresentationIcon { get; }
}
