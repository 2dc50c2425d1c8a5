/*
 * Hides the given objects through the mesh baker at frame 100, then shows them again at frame 200.
 */
using UnityEngine;
using DigitalOpus.MB.Core;

public class MB2_TestShowHide : MonoBehaviour {

	public MB3_MeshBaker mb;
	public GameObject[] objs;
	
	void Update () {
		if (Time.frameCount == 100){
			mb.ShowHide(null ,objs);
			mb.ApplyShowHide();
			Debug.Log("should have disappeared");
		}
		if (Time.frameCount == 200){
			mb.ShowHide(objs ,null);
			mb.ApplyShowHide();
			Debug.Log("should show");
		}
	}
}
