/*
 * Central kitchen GUI hub. It exposes its window and HUD components through the static Me instance
 * and converts between screen and reference-resolution coordinates. It also toggles the UI for
 * photo mode and hide-UI. In Start it initialises the settings, save/load, tutorial and hint
 * components. It then polls the hint window on a quarter-second real-time loop that runs until
 * that window is gone.
 */
using System.Collections;
using CS.GUI.Popups;
using CS.GUI.ScreenUI;
using CS.GUI.Settings;
using Baking.GUI.PhoneUI;
using Pizza.GUI;
using Sushi.GUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.GUI
{
	public class GUIKitchen : MonoBehaviour
	{
		[Header("GUI Elements")]
		public GUIHoverWindow hoverWindow;

		public CustomCursorsController customCursors;

		public GUICrosshairHider crosshairHider;

		public GUITutorial tutorial;

		public GUIFinalWindow finalWindow;

		public GUIDishAnalyzer dishAnalyzerWindow;

		public GUINowPlaying nowPlaying;

		public GUIHintorialWindow hintorial;

		public GUIPhoneCallWindow phoneCall;

		public GUIPauseMenu pauseMenu;

		public GUIBoxOfStuff boxOfStuff;

		public GUIRangeProgressBar throwProgressBar;

		public GUINotificationsPanel notifications;

		public GUIMoneyMonitor money;

		public GUIDaySummary daySummary;

		public GUIContestSummary contestSummary;

		public RadioMP3Player mp3List;

		public GUIPouringMonitor pouring;

		public Intercom intercom;

		public CheckoutDebug checkoutDebug;

		public GUIRepairMode repairMode;

		public GUIUnlockRecipeAtEndDayManager unlockRecipeAtEndDay;

		public ExperienceSummaryController experienceController;

		public GUISaveLoad GUISaveLoad;

		public GUILoadTutorialPhase GUITutorialSaveLoad;

		public GUISettings GUISettings;

		public GameObject UIDim;

		public GUIColorPicker colorPicker;

		public Baking.GUI.Dispensers.CakeCoveringDispenserSetupWindow cakeCoveringDispenserSetup;

		public GUICakeCoveringSave cakeCoveringSave;

		public Baking.GUI.Dispensers.LooseProductsDispenserSetupWindow toppingCoveringDispenserSetup;

		public Baking.GUI.Dispensers.FigurinesDrawerSetupWindow figurinesDrawerSetup;

		public GUIBakingTutorialsWindow bakingTutorialsWindow;

		public GUIFader totalFader;

		public GUIFader cursorDotFader;

		public GUIFader fadeInPhotoMode;

		public GUIFader fadeInPhotoMode2;

		public GUIPhotoModeBase photoMode;

		public FadeController FadeController;

		public DayendFader dayend;

		public GUIPopup defaultPopup;

		public GUIPopup dlcDefaultPopup;

		public UIDecorationPhasesController DecorationPhasesController;

		public UIChaosTool chaosTool;

		public GUITimeConstraintSelection timeConstraintSelection;

		public GameObject baseGUIMenu;

		public GameObject baseGUIButton;

		public Image playerDot;

		public PizzaDecorateWindow pizzaDecorateWindow;

		public CookingNinjaUI cookingNinjaUI;

		public GUISushi sushi;

		[SerializeField]
		private GUIGenericWindow customMenu;

		[SerializeField]
		private CanvasScaler scaler;

		[Header("Common colors")]
		[SerializeField]
		private Color activeTextColor;

		[SerializeField]
		private Color disabledTextColor;

		[Header("Things to spawn if they didn't init")]
		[SerializeField]
		private PhotoModeEffects photoModeEffectsPrefab;

		public NoGravityAnimation NoGravityAnimation;

		private GUITimer timerUI;

		private WorldSpaceVirtualCursor worldSpaceVirtualCursor;

		private UIOutlineController uiOutlineController;

		/// <summary>
		/// Assigned in Awake, so other scripts can use it from their own Start. If several
		/// instances awake, the last one wins.
		/// </summary>
		public static GUIKitchen Me { get; private set; }

		/// <summary>
		/// The as-casts return null when customMenu is a different menu type, so callers must check
		/// the result.
		/// </summary>
		public Pizza.GUIPizzaCustomMenu PizzaCustomMenu => customMenu as Pizza.GUIPizzaCustomMenu;

		public GUIMenuSelection BasicCustomMenu => customMenu as GUIMenuSelection;

		public GUITimer TimerUI => timerUI;

		public WorldSpaceVirtualCursor WorldSpaceVirtualCursor
		{
			get
			{
				// Uses Unity's overloaded null check, so a destroyed cursor also triggers a fresh
				// child lookup.
				if (!(worldSpaceVirtualCursor != null))
				{
					return worldSpaceVirtualCursor = GetComponentInChildren<WorldSpaceVirtualCursor>();
				}
				return worldSpaceVirtualCursor;
			}
		}

		public float referenceWidth => scaler.referenceResolution.x;

		public float referenceHeight => scaler.referenceResolution.y;

		/// <summary>
		/// The int screen height is divided by a float, so the result is a float ratio. For
		/// example, 2160 / 1080 gives 2.
		/// </summary>
		public float Scale => Screen.height / scaler.referenceResolution.y;

		/// <summary>
		/// Simplifies to AspectRatio * referenceHeight. With a 1920x1080 reference on a 2560x1080
		/// screen: 1920 * 2.37 / 1.78 ≈ 2560.
		/// </summary>
		public float actualWidth => referenceWidth * AspectRatio / (referenceWidth / referenceHeight);

		/// <summary>
		/// The cast avoids integer division, which would turn 16:9 into 1.
		/// </summary>
		public float AspectRatio => Screen.width / (float)Screen.height;

		public Color ActiveTextColor => activeTextColor;

		public Color DisabledTextColor => disabledTextColor;

		public UIOutlineController UIOutlineController
		{
			get
			{
				if (uiOutlineController == null)
				{
					uiOutlineController = new UIOutlineController();
				}
				return uiOutlineController;
			}
		}

		private void Awake()
		{
			Me = this;
		}

		private void Start()
		{
			// Reading the property performs the lazy child lookup before the cursor object is
			// hidden.
			WorldSpaceVirtualCursor.gameObject.SetActive(false);
			StartCoroutine(TimelyChecking2());
			hintorial?.Init();
			if (PhotoModeEffects.Me == null)
			{
				// A photo mode effects object is spawned only when none exists yet.
				Object.Instantiate(photoModeEffectsPrefab);
			}
			GUISettings.Init();
			GUISaveLoad.Init();
			GUITutorialSaveLoad?.Init();
			// includeInactive lets a timer that starts hidden still be found.
			timerUI = GetComponentInChildren<GUITimer>(includeInactive: true);
		}

		public void HideUI()
		{
			if (!photoMode.Active)
			{
				// Each call flips the fade direction. The call is ignored while photo mode is
				// active.
				totalFader.ToFadeOut = !totalFader.ToFadeOut;
			}
		}

		public void QuitToMenu(System.Action onComplete = null)
		{
			// The radio is turned off only when the services, the container and a Radio object all
			// exist.
			Game.KitchenServices?.ObjectContainer?.GetObject<Radio>()?.TurnOff();
			LanleTix.Singleton<GameManager>.Me?.OpenMainMenu(onComplete);
		}

		public void BlockPauseMenu(bool blocked)
		{
			pauseMenu.Blocked = blocked;
		}

		public void PhotoMode(bool enabled)
		{
			// Both photo-mode faders are activated first so that either fade direction can run.
			// While photo mode is on, ToFadeOut is false for them, so they fade in, while the
			// screenshot mode fader and the cursor dot fade out.
			fadeInPhotoMode.gameObject.SetActive(value: true);
			fadeInPhotoMode2.gameObject.SetActive(value: true);
			PhoneController.Me?.ToggleVisible(!enabled);
			EnviroGUI.Me.screenshotMode.ToFadeOut = enabled;
			cursorDotFader.ToFadeOut = enabled;
			fadeInPhotoMode.ToFadeOut = !enabled;
			fadeInPhotoMode2.ToFadeOut = !enabled;
			if (enabled)
			{
				photoMode.Show();
			}
			else
			{
				photoMode.Hide();
			}
		}

		public Vector2 WorldPositionToGUIPosition(Vector2 worldPosition)
		{
			// Scales by referenceHeight / Screen.height. With a reference height of 1080 on a
			// 2160-pixel screen, (1000, 500) becomes (500, 250). GUIPositionToWorldPosition
			// divides by the same factor, so the two conversions invert each other.
			return worldPosition * (referenceHeight / Screen.height);
		}

		public Vector2 GUIPositionToWorldPosition(Vector2 guiPosition)
		{
			return guiPosition / (referenceHeight / Screen.height);
		}

		public Vector2 MousePositionToScaledPosition(Vector2 mousePosition)
		{
			return WorldPositionToGUIPosition(mousePosition);
		}

		public bool SideMenusShouldBeHidden
		{
			get
			{
				// Side menus are hidden when an active ScreenGUI exists. Otherwise they are hidden
				// only while photo mode is active.
				if (!(ScreenGUI.Me != null) || !ScreenGUI.Me.IsActive)
				{
					return photoMode.Active;
				}
				return true;
			}
		}

		public Vector2 GetScaledPositionOfRect(RectTransform rekt)
		{
			return WorldPositionToGUIPosition(rekt.position);
		}

		public void SetScaledPositionOfRect(RectTransform rekt, Vector2 newPos)
		{
			rekt.position = GUIPositionToWorldPosition(newPos);
		}

		private IEnumerator TimelyChecking2()
		{
			while (true)
			{
				// Unity's bool conversion ends the loop once the hint window is unassigned or
				// destroyed. The 0.25 s wait is in real time, so pausing via timeScale does not
				// stall it.
				if (!hintorial)
				{
					break;
				}
				hintorial.TrialUpdate();
				yield return new WaitForSecondsRealtime(0.25f);
			}
		}

		public void ToggleUIDim(bool active)
		{
			UIDim.gameObject.SetActive(active);
		}
	}
}
