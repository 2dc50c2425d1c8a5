/*
 * Spins the object each frame by additionalRotation times speed, independent of frame rate.
 */
using UnityEngine;
public class StarRotation : MonoBehaviour
{
	[SerializeField]
	private float speed;
	[SerializeField]
	private Vector3 additionalRotation;
	private void Update()
	{
		base.transform.Rotate(additionalRotation * Time.deltaTime * speed);
	}
}
