/*
 * On each Space key press, spawns count copies of template at this object's position, each with a
 * random rotation on all three axes, and makes them children of this object.
 */
using UnityEngine;

public class CrateProductSpawner : MonoBehaviour
{
    public GameObject template;
    public int count;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            for (int i = 0; i < count; i++)
            {
                GameObject go = Instantiate(template);
                go.transform.position = transform.position;
                go.transform.rotation = Quaternion.Euler(Random.value * 360, Random.value * 360, Random.value * 360);
                go.transform.localScale = template.transform.localScale;
                // Passing true keeps the world scale just copied from the template's local scale
                // and adjusts the local scale to this object's own scale.
                go.transform.SetParent(transform, true);
            }
        }
    }
}
