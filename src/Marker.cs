/*
 * Empty component whose Start and Update do nothing; it holds no data.
 */
using UnityEngine;

public class Marker : MonoBehaviour
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
