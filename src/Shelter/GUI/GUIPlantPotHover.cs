/*
 * Screen-space marker that follows one plant pot while the pot is cooking via a booster. It shows
 * a progress fill and an icon that depend on the seedling's state. Setup links the marker to a pot
 * and subscribes to cooking start and stop events. Stopping fades the marker out, and the FadedOut
 * handler deactivates it unless cooking has started again. While in view, Update positions it over
 * the pot, scales it by camera distance and refreshes the fill.
 */
using Shelter.Farm;
using UnityEngine;

namespace Shelter.GUI
{
	public class GUIPlantPotHover : MonoBehaviour
	{
		[Header("Plant Pot Marker")]
		[SerializeField]
		private GUIFader fader;

		[SerializeField]
		private RectTransform greenFill;

		[SerializeField]
		private RectTransform orangeFill;

		[SerializeField]
		private GameObject timerIcon;

		[SerializeField]
		private GameObject thermometerIcon;

		/// <summary>
		/// Distances and scales map linearly. maxDistance must exceed minDistance or the scale
		/// divides by zero.
		/// </summary>
		[SerializeField]
		private float minDistance;

		[SerializeField]
		private float maxScale;

		[SerializeField]
		private float maxDistance;

		[SerializeField]
		private float minScale;

		[SerializeField]
		private Vector3 positionOffset;

		private PlantPot plantPot;

		private Camera mainCamera;

		private bool isInView;

		private bool IsCooking
		{
			get
			{
				if (plantPot != null)
				{
					return plantPot.PlantPotBoosters.CookingViaBooster;
				}
				return false;
			}
		}

		/// <summary>
		/// The marker's anchor point is the pot position plus a fixed offset.
		/// </summary>
		private Vector3 WorldPosition => plantPot.transform.position + positionOffset;

		private bool IsInView
		{
			get
			{
				return isInView;
			}
			set
			{
				isInView = value;
				// Only while cooking, and only when the fader's ToFadeOut flag equals the new
				// value, is the fader switched instantly with that value.
				if (fader.ToFadeOut == value && IsCooking)
				{
					fader.FadeInstant(value);
				}
			}
		}

		private Camera Camera
		{
			get
			{
				// Cached lazily. It is queried again when the cached camera has been destroyed,
				// since Unity treats a destroyed object as null.
				if (mainCamera == null)
				{
					mainCamera = Camera.main;
				}
				return mainCamera;
			}
		}

		public void Setup(PlantPot plantPot)
		{
			fader.FadedOut += OnFadedOut;
			this.plantPot = plantPot;
			plantPot.PlantPotBoosters.StartedCookingViaBooster += OnStartedCooking;
			plantPot.PlantPotBoosters.StoppedCookingViaBooster += OnStoppedCooking;
			if (IsCooking)
			{
				Show();
				return;
			}
			fader.InstantFadeOut();
			// Not cooking at setup: the marker is faded out at once and deactivated through the
			// same handler that fader events use.
			OnFadedOut();
		}

		private void Update()
		{
			UpdateVisibilityAndPosition();
			if (IsInView)
			{
				UpdateScale();
				UpdateCookingProgress();
			}
		}

		private void UpdateScale()
		{
			float distanceToCamera = Vector3.Distance(Camera.transform.position, plantPot.transform.position);
			// Closer means larger. For example, with distances 2 to 10 and scales 0.5 to 1, a
			// distance of 6 gives t = 0.5 and a scale of 0.75. Anything nearer than 2 gets the
			// full 1.
			float t = (Mathf.Clamp(distanceToCamera, minDistance, maxDistance) - minDistance) / (maxDistance - minDistance);
			float scale = Mathf.Lerp(minScale, maxScale, 1f - t);
			base.transform.localScale = new Vector3(scale, scale, scale);
		}

		public void UpdateVisibilityAndPosition()
		{
			// Any scene type other than Indoor hides the marker.
			if (Game.CurrentShelterGameService.EnvironmentSceneService.CurrentEnvironmentSceneData.SceneType != Shelter.EnvironmentScene.EnvironmentSceneType.Indoor)
			{
				IsInView = false;
				return;
			}
			// The angle check rejects points behind the camera, whose viewport x and y can still
			// fall inside 0 to 1. It compares against the vertical field of view.
			float angleToCamera = Vector3.Angle(Camera.transform.forward, plantPot.transform.position - Camera.transform.position);
			Vector2 viewportPoint = Camera.WorldToViewportPoint(WorldPosition);
			IsInView = (angleToCamera <= Camera.fieldOfView && viewportPoint.x >= 0f && viewportPoint.x <= 1f && viewportPoint.y >= 0f && viewportPoint.y <= 1f);
			if (IsInView)
			{
				Vector2 screenPoint = Camera.ViewportToScreenPoint(viewportPoint);
				// With a null camera, the screen point is mapped onto the marker's own
				// RectTransform plane, as for a screen-space overlay canvas.
				RectTransformUtility.ScreenPointToWorldPointInRectangle(base.transform as RectTransform, screenPoint, null, out var worldPoint);
				base.transform.position = worldPoint;
			}
		}

		private void UpdateCookingProgress()
		{
			// With no seedling, the icons and fills keep whatever they last showed.
			if (!(plantPot.Seedling == null))
			{
				timerIcon.SetActive(plantPot.Seedling.CurrentState == Seedling.SeedlingState.Grown);
				thermometerIcon.SetActive(plantPot.Seedling.CurrentState != Seedling.SeedlingState.Grown);
				if (plantPot.Seedling.CurrentState == Seedling.SeedlingState.Grown)
				{
					greenFill.gameObject.SetActive(value: false);
					// The grown stage shrinks the orange bar evenly from both ends. For example,
					// progress 0.4 gives anchors 0.2 to 0.8, and progress 1 collapses it to 0.5 to
					// 0.5.
					orangeFill.anchorMin = new Vector2(plantPot.PlantPotBoosters.CookingProgress / 2f, orangeFill.anchorMin.y);
					orangeFill.anchorMax = new Vector2(1f - plantPot.PlantPotBoosters.CookingProgress / 2f, orangeFill.anchorMax.y);
					orangeFill.gameObject.SetActive(value: true);
				}
				else
				{
					orangeFill.gameObject.SetActive(value: false);
					greenFill.anchorMin = new Vector2(0f, greenFill.anchorMin.y);
					// Before the grown stage the green bar grows from the left edge, with its
					// right anchor equal to the progress.
					greenFill.anchorMax = new Vector2(plantPot.PlantPotBoosters.CookingProgress, greenFill.anchorMax.y);
					greenFill.gameObject.SetActive(value: true);
				}
			}
		}

		private void Show()
		{
			base.gameObject.SetActive(value: true);
			fader.FadeIn();
		}

		private void Hide()
		{
			// Only starts the fade. Deactivation waits for the FadedOut event.
			fader.FadeOut();
		}

		private void OnFadedOut()
		{
			if (!IsCooking)
			{
				// Skipped if cooking started again during the fade, so the marker is not hidden
				// while needed.
				base.gameObject.SetActive(value: false);
			}
		}

		private void OnStoppedCooking()
		{
			Hide();
		}

		private void OnStartedCooking()
		{
			Show();
			// Runs one update at once so position, scale and fill are right on the first visible
			// frame.
			Update();
		}
	}
}
