/*
 * Lets the user step through mExplosionList with previous and next buttons that wrap around and
 * show the selected effect's name. On a left click, it spawns and plays a copy of that effect
 * where a ray from the main camera hits something on mShootLayerMask within 100 units.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class FireworkDemoScene : MonoBehaviour {

	public List<ParticleSystem> mExplosionList = new List<ParticleSystem>();

	public Text mExplosionName;

	public LayerMask mShootLayerMask;

	public int mCurrentIndex = 0;

	public void OnClickPre()
	{
		mCurrentIndex--;
		// Stepping back from index 0 wraps to the last entry, for example 2 in a three-item list.
		if (mCurrentIndex < 0) {
			mCurrentIndex = mExplosionList.Count - 1;
		}
		mExplosionName.text = mExplosionList[mCurrentIndex].name;
	}

	public void OnClickNext()
	{
		mCurrentIndex++;
		if (mCurrentIndex >= mExplosionList.Count) {
			mCurrentIndex = 0;
		}

		mExplosionName.text = mExplosionList[mCurrentIndex].name;

	}

	// Update is called once per frame
	void Update () {

		RaycastHit hit;
		if (Input.GetMouseButtonDown (0)) {

			Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition);

			if(Physics.Raycast( ray , out hit, 100, mShootLayerMask))
			{

				ParticleSystem ps = Instantiate(mExplosionList[mCurrentIndex]);
				ps.transform.position = hit.point; 
				ps.Play();
			}
		}
	}
}
