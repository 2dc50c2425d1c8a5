/*
 * Deactivates its own GameObject in Awake, so it stays hidden once loaded.
 */
using UnityEngine;

public class DemoObject : MonoBehaviour
{
    void Awake()
    {
        gameObject.SetActive(false);
    }
}
