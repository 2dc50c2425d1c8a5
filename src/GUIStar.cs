/*
 * Shows an empty, half or full star by activating at most one of the two assigned star objects.
 */
using UnityEngine;

public class GUIStar : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void SetNope()
	{
		fullStar.SetActive(false);
		halfStar.SetActive(false);
	}

	public void SetHalf()
	{
		fullStar.SetActive(false);
		halfStar.SetActive(true);
	}

	public void SetFull()
	{
		fullStar.SetActive(true);
		halfStar.SetActive(false);
	}

	[SerializeField]
	private GameObject halfStar;

	[SerializeField]
	private GameObject fullStar;
}
