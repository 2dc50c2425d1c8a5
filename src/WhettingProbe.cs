/*
 * Component holding an id and a done flag, both public fields.
 */
using UnityEngine;

public class WhettingProbe : MonoBehaviour
{
    public int id = 0;
    public bool done = false;
}
