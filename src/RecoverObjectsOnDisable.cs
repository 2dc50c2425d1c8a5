/*
 * When this component is disabled, every object in ToRecover is set active again.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecoverObjectsOnDisable : MonoBehaviour
{
    public List<GameObject> ToRecover = new List<GameObject>();

    private void OnDisable()
    {
        for (int i = 0; i < ToRecover.Count; i++)
        {
            ToRecover[i].gameObject.SetActive(true);
        }
    }
}
