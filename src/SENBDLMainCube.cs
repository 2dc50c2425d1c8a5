using UnityEngine;

/// <summary>
/// The main cube of the sphere of cubes; it makes itself the one SENBDLGlobal points at.
/// </summary>
public class SENBDLMainCube : MonoBehaviour
{
	private void Awake()
	{
		SENBDLGlobal.mainCube = this;
	}
}
