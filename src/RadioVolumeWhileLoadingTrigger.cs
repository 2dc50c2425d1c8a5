/*
 * Holds a reference to a RadioVolumeWhileLoading component. Its OnEnable has an empty body.
 */
using CS;
using UnityEngine;

public class RadioVolumeWhileLoadingTrigger : MonoBehaviour {
    public RadioVolumeWhileLoading radio;
    void OnEnable()
    {
    }
    
}
