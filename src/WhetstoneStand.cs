/*
 * A work stand type that adds no behaviour beyond WorkStand.
 */
using UnityEngine;

public class WhetstoneStand : WorkStand
{
}
