/*
 * Gives a fixed point value times multiplier, for example 20 × 3 = 60.
 */
using UnityEngine;

public class DartsShieldCollider : MonoBehaviour
{
    [SerializeField]
    private int points;

    public int multiplier = 1;
    public int Points => points * multiplier;

}
