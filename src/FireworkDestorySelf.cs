using UnityEngine;

public class FireworkDestorySelf : MonoBehaviour {

	public float mCountDown = 5f;
	// Update is called once per frame
	void Update () {
	
		// Counts down in scaled time, then destroys the whole GameObject.
		mCountDown -= Time.deltaTime;

		if (mCountDown <= 0) {
			DestroyObject(this.gameObject);		
		}
	}
}
