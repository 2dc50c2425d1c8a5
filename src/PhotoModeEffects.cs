/*
 * Runs the game's photo mode. TurnOn copies the main camera's field of view to the given camera,
 * reuses or adds colour-grading (AmplifyColorEffect) and depth-of-field components on the overlay
 * effects camera while backing up their settings, and raises OnTurnOn; TurnOff restores those
 * settings through RevertCameraParameters and raises OnTurnOff. Between the two, the setter
 * methods drive LUT choice, blur, and camera FOV and tilt, using lutEffect, dofEffect, dofTarget
 * and photoCamera directly, so TurnOn must run first. MakeScreenshot hides the photo UI, grabs a
 * centred region of the back buffer at end of frame and hands the texture to the photo-mode UI.
 * Static helpers render cameras into textures and write JPG files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvteVex.Steam;
using CS.GUI;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityStandardAssets.CinematicEffects;
using LanleTix;

public class PhotoModeEffects : Singleton<PhotoModeEffects>
{
	public enum DofMode
	{
		Disabled,
		Distance,
		OnClick
	}

	public bool BlockPhotomode;

	/// <summary>
	/// After SortEffectsByName runs, index 0 holds null, so SetLut(0) switches colour grading off.
	/// </summary>
	public List<Texture2D> luts;

	[SerializeField]
	private List<PhotomodeFrameData> frameDataCollection;

	[SerializeField]
	private List<PhotomodeLogoData> logoDataCollection;

	private AmplifyColorEffect lutEffect;

	private DepthOfField dofEffect;

	private Transform dofTarget;

	/// <summary>
	/// True when a DepthOfField already existed before photo mode, in which case the revert
	/// restores the backed-up settings instead of destroying the component.
	/// </summary>
	private bool dofExistsBackup;

	private bool dofEnabledBackup;

	private Transform dofTargetBackup;

	private float dofRangeBackup;

	private float dofRadiousBackup;

	private DepthTextureMode depthTextureModeBackup;

	/// <summary>
	/// Set when PrepareEffects had to add the AmplifyColorEffect itself, so the revert destroys it;
	/// otherwise the three cache fields below are written back.
	/// </summary>
	private bool lutEffectAdded;

	private bool lutEffectEnabledCache;

	private Texture lutTextureCache;

	private float lutBlendAmountCache;

	private Camera photoCamera;

	private bool _hideUi;

	private float fovOnEntry;

	private bool duringScreenshotting;

	public bool PhotoModeEnabled { get; private set; }

	public int FrameCount => frameDataCollection.Count;

	public IReadOnlyList<PhotomodeFrameData> FrameDataCollection => frameDataCollection;

	public int LogoCount => logoDataCollection.Count;

	public IReadOnlyList<PhotomodeLogoData> LogoDataCollection => logoDataCollection;

	public bool HideUI
	{
		get
		{
			return _hideUi;
		}
		set
		{
			// Writes are ignored while LockUI is set, which keeps the UI hidden during a capture;
			// the fade is only touched when it disagrees with the new value.
			if (!LockUI)
			{
				_hideUi = value;
				if (GUIKitchen.Me.fadeInPhotoMode.ToFadeOut != value)
				{
					GUIKitchen.Me.fadeInPhotoMode.ToFadeOut = value;
				}
			}
		}
	}

	public bool WaitingForScreenshotAction { get; set; }

	public bool LockUI { get; set; }

	public static event Action OnTurnOn;

	public static event Action OnTurnOff;

	private void PrepareEffects()
	{
		// An existing colour effect is reused and its state remembered; otherwise one is added and
		// marked for removal on revert.
		lutEffect = FpsCamera.Me.overlayEffectsCamera.gameObject.GetComponent<AmplifyColorEffect>();
		if (lutEffect != null)
		{
			lutEffectAdded = false;
			lutEffectEnabledCache = lutEffect.enabled;
			lutTextureCache = lutEffect.LutTexture;
			lutBlendAmountCache = lutEffect.BlendAmount;
		}
		else
		{
			lutEffect = FpsCamera.Me.overlayEffectsCamera.gameObject.AddComponent<AmplifyColorEffect>();
			lutEffectAdded = true;
		}
		dofEffect = FpsCamera.Me.overlayEffectsCamera.gameObject.GetComponent<DepthOfField>();
		if (dofEffect != null)
		{
			dofExistsBackup = true;
			dofEnabledBackup = dofEffect.enabled;
			dofTargetBackup = dofEffect.focusTransform;
			dofRangeBackup = dofEffect.focusRange;
			dofRadiousBackup = dofEffect.radius;
		}
		else
		{
			dofEffect = FpsCamera.Me.overlayEffectsCamera.gameObject.AddComponent<DepthOfField>();
			dofExistsBackup = false;
		}
		// Blur starts off with no focus target whatever the component had before; the backup above
		// keeps the earlier values.
		dofEffect.enabled = false;
		dofEffect.focusTransform = null;
		dofEffect.Radious = 20f;
		// Captured here because SetDof changes the depth texture mode of the same camera.
		depthTextureModeBackup = FpsCamera.Me.overlayEffectsCamera.depthTextureMode;
	}

	public void TurnOn(Camera cam)
	{
		// A second call while enabled does nothing, so the backups taken on first entry are not
		// overwritten with photo-mode values.
		if (!PhotoModeEnabled)
		{
			PhotoModeEnabled = true;
			// The photo camera starts at the main camera's FOV, and this is the value the revert
			// returns to.
			fovOnEntry = Camera.main.fieldOfView;
			cam.fieldOfView = fovOnEntry;
			photoCamera = cam;
			PrepareEffects();
			// An empty child of the photo camera that SetDofPoint moves to a chosen point and uses
			// as the focus target.
			dofTarget = new GameObject().transform;
			dofTarget.parent = photoCamera.transform;
			Game.KitchenServices.KitchenInput.TurnOffHover();
			GUIKitchen.Me.PhotoMode(true);
			if (PhotoModeEffects.OnTurnOn != null)
			{
				PhotoModeEffects.OnTurnOn();
			}
		}
	}

	public void TurnOff()
	{
		// The revert runs before PhotoModeEnabled is checked, so camera and effects are restored
		// even when the flag is already false.
		RevertCameraParameters();
		if (PhotoModeEnabled)
		{
			PhotoModeEnabled = false;
			GUIKitchen.Me.PhotoMode(false);
			if (PhotoModeEffects.OnTurnOff != null)
			{
				PhotoModeEffects.OnTurnOff();
			}
		}
	}

	public void RevertCameraParameters()
	{
		if (dofEffect != null)
		{
			if (dofExistsBackup)
			{
				dofEffect.enabled = dofEnabledBackup;
				dofEffect.focusTransform = dofTargetBackup;
				dofEffect.focusRange = dofRangeBackup;
				dofEffect.Radious = dofRadiousBackup;
			}
			else
			{
				UnityEngine.Object.Destroy(dofEffect);
			}
		}
		if (lutEffectAdded)
		{
			UnityEngine.Object.Destroy(lutEffect);
		}
		else
		{
			lutEffect.enabled = lutEffectEnabledCache;
			lutEffect.LutTexture = lutTextureCache;
			lutEffect.BlendAmount = lutBlendAmountCache;
		}
		// The normal camera's FOV is restored through FpsCamera.ChangeCamerasFOV; any other photo
		// camera is set directly and the UI camera's FOV is matched to it.
		if (photoCamera == FpsCamera.Me.normalCamera)
		{
			FpsCamera.Me.ChangeCamerasFOV(fovOnEntry, 0f);
		}
		else
		{
			photoCamera.fieldOfView = fovOnEntry;
			FpsCamera.Me.ChangeUICameraFOV(fovOnEntry);
		}
		FpsCamera.Me.overlayEffectsCamera.depthTextureMode = depthTextureModeBackup;
	}

	public void SetLutBlend(float f)
	{
		// The slider value is inverted: f = 0.25 gives BlendAmount 0.75.
		lutEffect.BlendAmount = 1f - f;
	}

	public void SetLut(int id)
	{
		lutEffect.LutTexture = luts[id];
		// A null entry, such as the one SortEffectsByName puts at index 0, disables the effect
		// instead of applying an empty LUT.
		lutEffect.enabled = lutEffect.LutTexture != null;
	}

	public void SetDofRange(float f)
	{
		if (dofEffect != null)
		{
			dofEffect.focusRange = f;
		}
	}

	public void SetDofDistance(float f)
	{
		if (dofEffect != null)
		{
			dofEffect.focusPlane = f;
		}
	}

	public void SetDofRadius(float f)
	{
		if (dofEffect != null)
		{
			dofEffect.Radious = f;
		}
	}

	public void SetDof(DofMode currentDof)
	{
		switch (currentDof)
		{
		case DofMode.Disabled:
			dofEffect.enabled = false;
			break;
		case DofMode.Distance:
		// Both modes share this setup; clearing focusTransform drops any point chosen earlier
		// through SetDofPoint.
		case DofMode.OnClick:
			dofEffect.enabled = true;
			dofEffect.focusTransform = null;
			FpsCamera.Me.overlayEffectsCamera.depthTextureMode = DepthTextureMode.None;
			break;
		}
	}

	public void SetDofPoint(Vector3 point)
	{
		dofTarget.position = point;
		dofEffect.focusTransform = dofTarget;
	}

	public float GetCameraFov()
	{
		if (photoCamera != null)
		{
			return photoCamera.fieldOfView;
		}
		// Before any TurnOn there is no photo camera, so the default from Constants is reported.
		return Constants.GetCameraFov();
	}

	public void SetCameraFov(float f)
	{
		photoCamera.fieldOfView = f;
		FpsCamera.Me.ChangeUICameraFOV(f);
	}

	public void SetCameraTilt(float f)
	{
		Vector3 eulerAngles = photoCamera.transform.localRotation.eulerAngles;
		// Tilt is roll only: pitch and yaw are kept and z becomes the negated value, so f = 10
		// gives z = -10.
		photoCamera.transform.localRotation = Quaternion.Euler(eulerAngles.x, eulerAngles.y, 0f - f);
	}

	private void SetVisible(bool visible, bool immediate = false)
	{
		// Showing unlocks before clearing HideUI, and hiding sets HideUI before locking, because
		// the HideUI setter ignores writes while LockUI is true.
		if (visible)
		{
			LockUI = false;
			HideUI = false;
			// immediate skips the fade by setting its alpha directly, so a capture never sees the
			// UI half-faded.
			if (immediate)
			{
				GUIKitchen.Me.fadeInPhotoMode.Alpha = 1f;
			}
			if (GUIKitchen.Me.photoMode.RequireCursor)
			{
				Game.KitchenServices.KitchenInput.SetCursor(false, true);
			}
			else
			{
				Game.KitchenServices.KitchenInput.SetCursor(true, false);
			}
		}
		else
		{
			HideUI = true;
			LockUI = true;
			if (immediate)
			{
				GUIKitchen.Me.fadeInPhotoMode.Alpha = 0f;
			}
			// Hiding also cancels any pending screenshot action in the photo-mode UI.
			GUIKitchen.Me.photoMode.CancelScreenshotAction();
			if (GUIKitchen.Me.photoMode.RequireCursor)
			{
				Game.KitchenServices.KitchenInput.SetCursor(false, true);
			}
			else
			{
				Game.KitchenServices.KitchenInput.SetCursor(true, false);
			}
		}
	}

	protected override void Init()
	{
		base.Init();
		SortEffectsByName();
	}

	private void Update()
	{
		if (PhotoModeEnabled && Game.Input.AdvancedControls.GetButtonDown(false))
		{
			// Passing the current HideUI flips visibility: a hidden UI is shown and a shown one
			// hidden.
			SetVisible(HideUI);
		}
	}

	public void MakeScreenshot()
	{
		// Refuses while a previous shot awaits the UI's action, before TurnOn has set a camera, or
		// while a capture is running; nothing in this class sets WaitingForScreenshotAction back
		// to false.
		if (!WaitingForScreenshotAction && !(photoCamera == null) && !duringScreenshotting)
		{
			StartCoroutine(TakingScreenshot());
		}
	}

	private IEnumerator TakingScreenshot()
	{
		duringScreenshotting = true;
		SetVisible(visible: false, immediate: true);
		// ReadPixels reads the back buffer, so capture waits until the frame has finished
		// rendering with the UI already at alpha 0.
		yield return new WaitForEndOfFrame();
		MasterAudio.PlaySound("ScreenShot");
		Vector2 photoSize = GUIKitchen.Me.photoMode.PhotoSize;
		// The UI photo size is in 1080-row units and is scaled to the real screen height; at 1440
		// rows a 1200x800 frame becomes 1600x1066 after truncation.
		photoSize *= Screen.height / 1080f;
		Texture2D screenShotTexture = new Texture2D((int)photoSize.x, (int)photoSize.y, TextureFormat.RGB24, mipChain: true);
		// The read rect is centred: x starts at (Screen.width - width) / 2 and y likewise.
		screenShotTexture.ReadPixels(new Rect((Screen.width - photoSize.x) / 2f, (Screen.height - photoSize.y) / 2f, (int)photoSize.x, (int)photoSize.y), 0, 0);
		screenShotTexture.Apply();
		SetVisible(visible: true, immediate: true);
		GUIKitchen.Me.photoMode.OnScreenshotTaken(screenShotTexture);
		duringScreenshotting = false;
		WaitingForScreenshotAction = true;
	}

	public static Texture2D RenderMainCameraToTexture2DWithResolution(int width, int height, Camera main, Camera uiCamera)
	{
		// Both cameras draw into one render texture, the UI camera second so it lands on top;
		// targets and the active texture are reset afterwards so normal screen rendering resumes.
		RenderTexture renderTexture = new RenderTexture(width, height, 24);
		Texture2D texture2D = new Texture2D(width, height, TextureFormat.RGB24, mipChain: false);
		main.targetTexture = renderTexture;
		uiCamera.targetTexture = renderTexture;
		main.Render();
		uiCamera.Render();
		RenderTexture.active = renderTexture;
		texture2D.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
		texture2D.Apply();
		main.targetTexture = null;
		uiCamera.targetTexture = null;
		RenderTexture.active = null;
		UnityEngine.Object.Destroy(renderTexture);
		return texture2D;
	}

	public static Texture2D RenderMainCameraToTexture2DWithAspectRatioAndScale(Camera main, Camera uiCamera, float targetAspect = 16f / 9f, float scale = 1f)
	{
		// A non-positive aspect means the scaled screen's own, which normally leaves the image
		// uncropped.
		if (targetAspect <= 0f)
		{
			targetAspect = Screen.width / (float)Screen.height;
		}
		int renderWidth = (int)(Screen.width * scale);
		int renderHeight = (int)(Screen.height * scale);
		RenderTexture renderTexture = new RenderTexture(renderWidth, renderHeight, 24);
		int x = 0;
		int y = 0;
		float screenAspect = renderWidth / (float)renderHeight;
		// The dimension that is too large is cropped to reach the target aspect. At 1920x1080 and
		// scale 0.5 the texture is 960x540; a 21/9 target gives height floor(540 * 1.7778 /
		// 2.3333) = 411 and y = (540 - 411) / 2 = 64.
		if (targetAspect > screenAspect)
		{
			renderHeight = Mathf.FloorToInt(renderHeight * (screenAspect / targetAspect));
			if (renderHeight > renderTexture.height)
			{
				renderHeight = renderTexture.height;
			}
			else
			{
				// The offset uses the scaled height, so the crop is centred for any scale.
				y = (renderTexture.height - renderHeight) / 2;
			}
		}
		else if (targetAspect < screenAspect)
		{
			renderWidth = Mathf.FloorToInt(renderWidth * (targetAspect / screenAspect));
			if (renderWidth > renderTexture.width)
			{
				renderWidth = renderTexture.width;
			}
			else
			{
				x = (renderTexture.width - renderWidth) / 2;
			}
		}
		Texture2D texture2D = new Texture2D(renderWidth, renderHeight, TextureFormat.RGB24, mipChain: false);
		main.targetTexture = renderTexture;
		uiCamera.targetTexture = renderTexture;
		main.Render();
		uiCamera.Render();
		RenderTexture.active = renderTexture;
		texture2D.ReadPixels(new Rect(x, y, renderWidth, renderHeight), 0, 0);
		texture2D.Apply();
		main.targetTexture = null;
		uiCamera.targetTexture = null;
		RenderTexture.active = null;
		UnityEngine.Object.Destroy(renderTexture);
		return texture2D;
	}

	public static string SaveScreenshot(Texture2D tex, string prefix)
	{
		byte[] jpgBytes = tex.EncodeToJPG(90);
		string path = Path.Combine(Game.Saves.BaseGameDataDirectory, "Screenshots");
		// The name is the prefix, "screen." and the local time down to hundredths of a second,
		// followed by the save manager's screenshot extension.
		string fileName = prefix + "screen." + DateTime.Now.ToString("yyyy-MM-dd.HH-mm-ss-ff");
		Game.SaveLoadManager.CreateDirectoryIfNotExist(path);
		string filePath = Path.Combine(path, fileName + Game.SaveLoadManager.ScreenshotExtension);
		Debug.Log("SCREENSHOT SAVED TO " + filePath);
		// Only UnauthorizedAccessException is caught and logged; other IO errors propagate. When
		// that exception is caught, the Steam library call and the returned path still follow.
		try
		{
			File.WriteAllBytes(filePath, jpgBytes);
		}
		catch (UnauthorizedAccessException ex)
		{
			Debug.LogErrorFormat("Save .jpg exception in {0}.", filePath);
			Debug.LogException(ex);
		}
		SteamGamingPlatform.SaveScreenshotInUserLibrary(filePath, tex);
		return filePath;
	}

	public static void SaveScreenshotToPath(Texture2D tex, string fullPath)
	{
		// Same JPG encoding at quality 90, but written to the exact path given, with no directory
		// creation and no Steam registration.
		byte[] jpgBytes = tex.EncodeToJPG(90);
		try
		{
			File.WriteAllBytes(fullPath, jpgBytes);
		}
		catch (UnauthorizedAccessException ex)
		{
			Debug.LogErrorFormat("Save .jpg exception in {0}.", fullPath);
			Debug.LogException(ex);
		}
	}

	[ContextMenu("Sort effects by name")]
	public void SortEffectsByName()
	{
		// Null entries are dropped, a single null is put at index 0 as the no-LUT choice, and the
		// rest are ordered by the localized form of each texture name.
		List<Texture2D> source = new List<Texture2D>(luts.Where((Texture2D x) => x != null));
		luts = new List<Texture2D> { null };
		luts.AddRange(from x in source
			orderby Localization.Get(x.name)
			select x);
	}
}
