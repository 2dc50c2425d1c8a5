/*
 * Mirrors PlayerStats cash, fame level, fame points and cooking points on a HUD panel. Update
 * polls these every frame and writes a field only when its value differs. Setting the Cash,
 * FameLevel and ExperienceLevel properties also rewrites their text. The fame bar is refilled only
 * when the fame level or fame points changed. It spans from the current level's minimum fame to
 * the next level's.
 */
using UnityEngine;
using UnityEngine.UI;
using WI;

public class GUIPlayerStats : MonoBehaviour
{
	[SerializeField]
	private Text moneyText;

	[SerializeField]
	private Text fameText;

	[SerializeField]
	private Text expText;

	[SerializeField]
	private GUIRangeProgressBar fameBar;

	[SerializeField]
	private GUIRangeProgressBar expBar;

	[SerializeField]
	private CanvasGroup canvasGroup;

	/// <summary>
	/// Starts at float.MinValue so the first Update sees a difference and writes the cash text.
	/// </summary>
	private float _moneyCount = float.MinValue;

	private int _fameLvl;

	private int _expLvl;

	/// <summary>
	/// The -1 start values make the first Update copy the real points; for fame this also triggers
	/// the first bar fill.
	/// </summary>
	private int expPoints = -1;

	private int famePoints = -1;

	/// <summary>
	/// This is always false, so Update always shows the panel at full alpha.
	/// </summary>
	public bool ShouldBeHidden => false;

	private float Cash
	{
		get
		{
			return _moneyCount;
		}
		set
		{
			_moneyCount = value;
			moneyText.text = _moneyCount.ToString("F2");
		}
	}

	private int FameLevel
	{
		get
		{
			return _fameLvl;
		}
		set
		{
			_fameLvl = value;
			fameText.text = $"{Localization.Get("fame_lvl").ToUpper()}: {_fameLvl}";
		}
	}

	public int ExperienceLevel
	{
		get
		{
			return _expLvl;
		}
		set
		{
			_expLvl = value;
			expText.text = $"{Localization.Get("exp_lvl").ToUpper()}: {_expLvl}";
		}
	}

	private void Start()
	{
		// Writes the level texts with 0 before any stats are read. Without this, a real fame level
		// of 0 would never trigger a text write.
		ExperienceLevel = 0;
		FameLevel = 0;
	}

	private void Update()
	{
		if (ShouldBeHidden)
		{
			canvasGroup.alpha = 0f;
			return;
		}
		canvasGroup.alpha = 1f;
		bool fameChanged = false;
		if (PlayerStats.Me.Cash != Cash)
		{
			Cash = PlayerStats.Me.Cash;
		}
		if (PlayerStats.Me.fameLevel != FameLevel)
		{
			FameLevel = PlayerStats.Me.fameLevel;
			fameChanged = true;
		}
		if (PlayerStats.Me.fame != famePoints)
		{
			famePoints = PlayerStats.Me.fame;
			fameChanged = true;
		}
		if (PlayerStats.Me.cookingPoints != expPoints)
		{
			expPoints = PlayerStats.Me.cookingPoints;
		}
		if (fameChanged)
		{
			FameInfo fameLevelInfo = Constants.Me.GetFameLevelInfo(FameLevel);
			FameInfo nextFameLevelInfo = Constants.Me.GetFameLevelInfo(FameLevel + 1);
			int minFame = fameLevelInfo.minFame;
			if (nextFameLevelInfo != null)
			{
				fameBar.Fill(minFame, nextFameLevelInfo.minFame, famePoints);
			}
			else
			{
				// At the top fame level there is no next level. Start and end are then equal,
				// which GUIRangeProgressBar treats as a full bar.
				fameBar.Fill(minFame, minFame, famePoints);
			}
		}
	}
}
