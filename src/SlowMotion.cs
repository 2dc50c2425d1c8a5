using UnityEngine;


/// <summary>
/// Adds no members to BasicPerk and appears as Slow Motion Perk in the Add Component menu.
/// </summary>
[AddComponentMenu("Slow Motion Perk")]
public class SlowMotion : BasicPerk
{
}
