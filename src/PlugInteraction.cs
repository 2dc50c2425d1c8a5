/*
 * When something enters this trigger in Knife outline mode, the player's active movable is thrown,
 * sparks spawn for three seconds, and the movable is pushed against this transform's forward.
 */
using UnityEngine;
using LanleTix;

public class PlugInteraction : MonoBehaviour
{
	public GameObject Sparks;

	private void OnTriggerEnter(Collider other)
	{
		if (TemporalSingleton<CustomOutlineManager>.Me.CurrentMode == CustomOutlineManager.Mode.Knife)
		{
			GameObject gameObject = Player.Me.ActiveMovable.gameObject;
			Singleton<ActionsManager>.Me.Throw(Player.Me.ActiveMovable);
			UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate(Sparks, base.transform.position, base.transform.rotation), 3f);
			gameObject.GetComponent<Rigidbody>().AddForce(base.transform.forward * -100f);
		}
	}
}
