/*
 * Shows earned stars over StarsController.MaxStars as text such as 3/10. It updates on Start and
 * whenever Refresh is called.
 */
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
public class GUIStarCounter : MonoBehaviour
{
	[SerializeField]
	private Text textCounter;
	private void Start()
	{
		Refresh();
	}
	public void Refresh()
	{
		textCounter.text = string.Format("{0}/{1}", TemporalSingleton<StarsController>.Me.MyEarnedStar, StarsController.MaxStars);
	}
}
