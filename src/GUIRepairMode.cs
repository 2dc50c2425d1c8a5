/*
 * Drives the repair-service menu. It slides the menu panel between its hide and show positions,
 * scrolls a carousel of company logos and fills the info texts for the selected company. Update
 * moves LerpTimer up or down depending on the last OpenWindow or CloseWindow call and eases the
 * panel position from it. While the static Active flag is set, Update also reads scroll input to
 * move the selection. A scroll asks RepairCompanyList for the next or previous company and reloads
 * the logos around it. It then snaps the icons one slot over and tweens them back to their saved
 * slot positions and scales, so the logos appear to slide.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GUIRepairMode : MonoBehaviour
{
	public List<RawImage> ShowedCompany = new List<RawImage>();

	public Text procentageConditionInfo;

	public Text cashInfo;

	public Text timeInfo;

	[SerializeField]
	private Text remainingUses;

	/// <summary>
	/// Slot positions and scales captured from the icons once in Start; every scroll tween returns
	/// the icons to these.
	/// </summary>
	private Vector3[] StartPositions;

	private Vector3[] StartScales;

	public float AnimationTime = 0.25f;

	public Text busy;

	public GameObject InfoWindow;

	public GameObject InfoLowerPanel;

	public RectTransform UIMenu;

	public Vector3 HideWindowPosition;

	public Vector3 ShowWindowPosition;

	public RepairCompanyList companyList;

	private int countOfCompany = 7;

	private bool scrolling;

	public static bool Active;

	/// <summary>
	/// Slide direction: +1 while opening, -1 while closing. It starts at -1, so the menu starts
	/// closed.
	/// </summary>
	private float LerpMultipler = -1f;

	/// <summary>
	/// Update never clamps this, so it keeps rising past 1 while open and falling below 0 while
	/// closed.
	/// </summary>
	[Range(0f, 1f)]
	public float LerpTimer;

	/// <summary>
	/// An even count is rounded up to the next odd one, for example 6 becomes 7, giving a middle
	/// slot.
	/// </summary>
	public int CountOfCompany
	{
		get
		{
			return countOfCompany;
		}
		set
		{
			if (value % 2 != 1)
			{
				countOfCompany = value + 1;
			}
			else
			{
				countOfCompany = value;
			}
		}
	}

	private void Start()
	{
		companyList = LanleTix.Singleton<RepairMode>.Me.GetComponent<RepairCompanyList>();
		SaveStartPositions();
		RefreshIconCompanies();
	}

	private void Update()
	{
		// The factor 3 makes a full open or close take about a third of a second of unscaled time.
		LerpTimer += Time.unscaledDeltaTime * LerpMultipler * 3f;
		Vector3 b = Vector3.Lerp(HideWindowPosition, ShowWindowPosition, PresentationUtils.SinPow01WithMargins(LerpTimer, 0.6f, 0f, 0.2f));
		UIMenu.anchoredPosition = b;
		if (Active)
		{
			// The info window appears only once the slide has passed 1, after the panel has fully
			// arrived.
			if (LerpTimer > 1f)
			{
				InfoWindow.SetActive(value: true);
			}
			else
			{
				InfoWindow.SetActive(value: false);
			}
			// Positive scroll selects the previous company and negative scroll selects the next
			// one.
			float axis = Game.Input.Scroll.GetAxis(true, "tut_repair_service");
			if (axis > 0f)
			{
				ScrollUp();
			}
			else if (axis < 0f)
			{
				ScrollDown();
			}
		}
	}

	public void OpenWindow()
	{
		// The lower info panel is hidden in Sandbox state.
		InfoLowerPanel.SetActive(!LanleTix.Singleton<GameManager>.Me.GameState.HasFlag(GameState.Sandbox));
		Active = true;
		// Pulling a timer that drifted below 0 back to 0 lets the opening start at once rather
		// than after a delay.
		if (LerpTimer < 0f)
		{
			LerpTimer = 0f;
		}
		LerpMultipler = 1f;
	}

	public void CloseWindow()
	{
		Active = false;
		// Clamping to 1 makes the close start at once even after a long time open.
		if (LerpTimer > 1f)
		{
			LerpTimer = 1f;
		}
		LerpMultipler = -1f;
		if (InfoWindow != null)
		{
			InfoWindow.SetActive(value: false);
		}
	}

	public void UpdateWindowInfo(int condition, int cash, int time)
	{
		// The busy marker shows once the selected company's repair count has reached its
		// MaxRepairCount; the remaining-uses text shows that same difference.
		if (LanleTix.Singleton<RepairMode>.Me.CountOfRepair[LanleTix.Singleton<RepairCompanyList>.Me.SelectedCompanyID] < LanleTix.Singleton<RepairCompanyList>.Me.SelectedToHire.MaxRepairCount)
		{
			busy.gameObject.SetActive(value: false);
		}
		else
		{
			busy.gameObject.SetActive(value: true);
		}
		procentageConditionInfo.text = $"[{condition}%]";
		cashInfo.text = cash.ToString();
		timeInfo.text = time + Localization.Get("duration_s");
		remainingUses.text = (LanleTix.Singleton<RepairCompanyList>.Me.SelectedToHire.MaxRepairCount - LanleTix.Singleton<RepairMode>.Me.CountOfRepair[LanleTix.Singleton<RepairCompanyList>.Me.SelectedCompanyID]).ToString();
	}

	public void ScrollDown()
	{
		if (!scrolling)
		{
			companyList.SelectNext();
			RefreshIconCompanies();
			scrolling = true;
			// Icon i first jumps to slot i+1's position and scale, so each logo starts one slot
			// further along and slides back. The last icon already sits at its own slot.
			for (int i = 0; i < ShowedCompany.Count - 1; i++)
			{
				ShowedCompany[i].rectTransform.anchoredPosition = StartPositions[i + 1];
				ShowedCompany[i].rectTransform.localScale = StartScales[i + 1];
			}
			for (int j = 0; j < ShowedCompany.Count; j++)
			{
				// Every tween has the same duration and each one clears scrolling on completion,
				// so scroll input is ignored until the tweens finish.
				ShowedCompany[j].rectTransform.DOAnchorPos(StartPositions[j], AnimationTime).OnComplete(delegate
				{
					scrolling = false;
				});
				ShowedCompany[j].rectTransform.DOScale(StartScales[j], AnimationTime);
			}
		}
	}

	public void ScrollUp()
	{
		if (!scrolling)
		{
			companyList.SelectPrev();
			RefreshIconCompanies();
			scrolling = true;
			// Mirror of ScrollDown: icon i jumps to slot i-1 and the first icon stays in place
			// before all icons tween back.
			for (int index = ShowedCompany.Count - 1; index > 0; index--)
			{
				ShowedCompany[index].rectTransform.anchoredPosition = StartPositions[index - 1];
				ShowedCompany[index].rectTransform.localScale = StartScales[index - 1];
			}
			for (int i = 0; i < ShowedCompany.Count; i++)
			{
				ShowedCompany[i].rectTransform.DOAnchorPos(StartPositions[i], AnimationTime).OnComplete(delegate
				{
					scrolling = false;
				});
				ShowedCompany[i].rectTransform.DOScale(StartScales[i], AnimationTime);
			}
		}
	}

	private void RefreshIconCompanies()
	{
		for (int i = 0; i < ShowedCompany.Count; i++)
		{
			// Icon i shows the company at offset i - Count/2 from the selection. With 7 icons the
			// offsets run from -3 to 3, and the middle icon shows the selected company.
			ShowedCompany[i].texture = companyList.Get(i - ShowedCompany.Count / 2, false).Logo;
		}
	}

	private void SaveStartPositions()
	{
		StartPositions = new Vector3[ShowedCompany.Count];
		StartScales = new Vector3[ShowedCompany.Count];
		int index = 0;
		foreach (RawImage item in ShowedCompany)
		{
			StartPositions[index] = item.rectTransform.anchoredPosition;
			StartScales[index] = item.rectTransform.localScale;
			index++;
		}
	}
}
