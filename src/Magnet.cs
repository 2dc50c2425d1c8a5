using UnityEngine;

/// <summary>
/// Fridgemagnet
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Magnet : MonoBehaviour {

	// Use this for initialization
	void Start () {		
	}

	// Update is called once per frame
	void Update () {
	}
}
