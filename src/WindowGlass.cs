/*
 * A breakable pane. Awake creates a child marker one unit along local -z that gives the pane's
 * front direction. Collisions are forwarded to WindowController. Break hides the pane, detaches
 * and shows its fractured copy, and throws the shards.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class WindowGlass : MonoBehaviour
{
	public int id;

	[SerializeField]
	private Renderer renderer;

	[SerializeField]
	private GameObject _fracturedObject;

	public int TimesHit;

	private bool broken;

	public int frontMarker = 1;

	public Transform inFrontObject { get; private set; }

	public bool Broken
	{
		get
		{
			return broken;
		}
	}

	private void Awake()
	{
		inFrontObject = new GameObject().transform;
		inFrontObject.SetParent(base.transform);
		inFrontObject.localRotation = Quaternion.Euler(0f, 0f, 0f);
		inFrontObject.localPosition = new Vector3(0f, 0f, -1f);
	}

	public void Hide()
	{
		renderer.enabled = false;
		// Disabling the collider stops a broken pane from reporting further hits.
		GetComponent<Collider>().enabled = false;
	}

	public void SetAsBreak()
	{
		broken = true;
		Hide();
	}

	public void Break(Vector3 direction)
	{
		Hide();
		// Adds 0.3 of the front-to-back vector, which biases the throw away from the marker's
		// side.
		direction += (base.transform.position - inFrontObject.position) * 0.3f;
		_fracturedObject.SetActive(true);
		_fracturedObject.transform.SetParent(null, true);
		MasterAudio.StopAllSoundsOfTransform(base.transform);
		MasterAudio.PlaySound3DAtTransformAndForget("Bottle_Break", base.transform);
		broken = true;
		SpreadGlass(direction);
	}

	private void SpreadGlass(Vector3 direction)
	{
		direction = direction.normalized;
		Transform[] shardTransforms = _fracturedObject.GetComponentsInChildren<Transform>();
		// GetComponentsInChildren also returns the fractured root itself, so the root gets force
		// too if it has a rigidbody.
		foreach (Transform transform in shardTransforms)
		{
			Rigidbody shardRigidbody = transform.GetComponent<Rigidbody>();
			if (shardRigidbody != null)
			{
				shardRigidbody.AddForce(direction * 300f + Random.insideUnitSphere * 80f + new Vector3(0f, 80f, 0f));
			}
		}
		for (int i = 0; i < shardTransforms.Length; i++)
		{
			Collider shardCollider = shardTransforms[i].GetComponent<Collider>();
			if (shardCollider != null)
			{
				shardCollider.enabled = false;
			}
		}
		// The fractured object and its shards are destroyed five seconds after the break.
		Object.Destroy(_fracturedObject, 5f);
	}

	public void SetActiveRenderer(bool state)
	{
		renderer.enabled = state;
	}

	public void OnCollisionEnter(Collision collision)
	{
		Rigidbody rigidbody = collision.rigidbody;
		// Reports the hit when the other object has a rigidbody, or when no fractured object is
		// assigned.
		if ((bool)rigidbody || !(bool)_fracturedObject)
		{
			Random.Range(1, 3);
			MasterAudio.StopAllSoundsOfTransform(base.transform);
			WindowController.Me.ReportHit(this, collision, rigidbody);
		}
	}
}
