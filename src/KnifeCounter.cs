/*
 * Shows one icon per remaining throw in a vertical column. Each Set call destroys the previous
 * icons and instantiates fresh ones under this object.
 */
using System.Collections.Generic;

using UnityEngine;



public class KnifeCounter : MonoBehaviour
{

    public GameObject KnifeIcon;
    public float startX = 104;
    public float startY = 52;
    public float stepY = 50;

    List <GameObject> ActualIcons = new List<GameObject>(); 

    public void Set(int throws)
    {
        GameObject knife;

        foreach (var i in ActualIcons)
        {
            Destroy(i);
        }

        ActualIcons.Clear();

        gameObject.SetActive(true);

        for (int i = 0; i < throws; i++)
        {
            knife = Instantiate(KnifeIcon, transform);
            // The position is in world space. With the defaults, the third icon (i = 2) lands at
            // (104, 152).
            knife.transform.position = new Vector3(startX, startY + i * stepY);
            ActualIcons.Add(knife);
        }
    }

    
}
