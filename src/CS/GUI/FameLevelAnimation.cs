using System.Collections;
using TMPro;
using UnityEngine;
using WI;

namespace CS.GUI
{
	/// <summary>
	/// Announces a change of fame level: shows the level gained or lost for a while, in real time,
	/// then hides. A new change restarts it. Once a gain has been announced, the star it earned is
	/// rewarded (PlayerStats.CheckFameLevelMilestones).
	/// </summary>
	public class FameLevelAnimation : MonoBehaviour
	{
		public static FameLevelAnimation Me { get; private set; }

		[SerializeField]
		private GameObject levelUpRoot;

		[SerializeField]
		private GameObject levelDownRoot;

		[SerializeField]
		private TMP_Text levelText;

		[SerializeField]
		private float showTime = 3f;

		private Coroutine showing;

		private void Awake()
		{
			Me = this;
		}

		private void OnDestroy()
		{
			if (Me == this)
			{
				Me = null;
			}
		}

		public void Appear(int previousLevel, bool increased)
		{
			gameObject.SetActive(true);
			if (showing != null)
			{
				StopCoroutine(showing);
			}
			showing = StartCoroutine(Show(previousLevel, increased));
		}

		private IEnumerator Show(int previousLevel, bool increased)
		{
			if (levelUpRoot != null)
			{
				levelUpRoot.SetActive(increased);
			}
			if (levelDownRoot != null)
			{
				levelDownRoot.SetActive(!increased);
			}
			if (levelText != null)
			{
				levelText.text = previousLevel + " > " + PlayerStats.Me.fameLevel;
			}

			yield return new WaitForSecondsRealtime(showTime);

			if (levelUpRoot != null)
			{
				levelUpRoot.SetActive(false);
			}
			if (levelDownRoot != null)
			{
				levelDownRoot.SetActive(false);
			}
			showing = null;
			if (increased)
			{
				PlayerStats.Me.CheckFameLevelMilestones();
			}
		}
	}
}
