/*
 * Draws a laser each frame along this object's forward axis to the first raycast hit, and toggles
 * sparks and red or green indicators depending on whether the hit carries the LaserEnd tag.
 */
using UnityEngine;

public class LineRendererCollider : MonoBehaviour
{
    public GameObject sparks;
    public GameObject redIndicator;
    public GameObject greenIndicator;
    LineRenderer lr;

    void Start()
    {
        lr = GetComponent<LineRenderer>();
    }

    void Update()
    {
        lr.SetPosition(0, transform.position);
        if (Physics.Raycast(transform.position, transform.forward, out RaycastHit hit))
        {
            if (hit.collider)
            {
                lr.SetPosition(1, hit.point);
                sparks.SetActive(true);
                sparks.transform.position = hit.point;
                greenIndicator.SetActive(false);
                redIndicator.SetActive(true);
                // A LaserEnd hit overrides the hit defaults set just above: sparks hide and green
                // replaces red.
                if (hit.collider.tag == "LaserEnd")
                {
                    lr.SetPosition(1, hit.point);
                    sparks.SetActive(false);
                    redIndicator.SetActive(false);
                    greenIndicator.SetActive(true);
                }
            }
        }
        else
        {
            // With no hit, the end point is forward times 5000 as a world position, not offset by
            // this object's position.
            lr.SetPosition(1, transform.forward * 5000);
            sparks.SetActive(false);
            greenIndicator.SetActive(false);
            redIndicator.SetActive(true);
        }
    }
}
