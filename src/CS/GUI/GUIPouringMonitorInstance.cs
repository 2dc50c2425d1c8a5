/*
 * A floating label that adds up the amount reported for one tracked object. It shows an action
 * text, the accumulated quantity and an icon for the dominant product, and follows the object's
 * screen position, clamped inside a rect. It fades in while reports are recent and the object is
 * both in view and near the camera, and fades out otherwise. It expires after 1 s without a report
 * or once the object is destroyed, and GUIPouringMonitor pools it when its alpha reaches 0.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;
using System.Linq;
using TMPro;

namespace CS.GUI
{
	public class GUIPouringMonitorInstance : MonoBehaviour
	{
		[SerializeField] private Text actionText;
		[SerializeField] private Text quantityText;
		[SerializeField] private TMP_Text quantityTextTMP;
		[SerializeField] private Image icon;
		[SerializeField] private CanvasGroup fader;
		[SerializeField] private float fadeSpeed = 1.0f;
		/// <summary>
		/// This one buffer is shared by all instances. ClampRectPosition overwrites it twice per
		/// call.
		/// </summary>
		private static Vector3[] cornersCache = new Vector3[4];

		private const float IDLE_EXPIRE_TIME = 1.0f;
		private const float MAX_SHOW_DISTANCE = 4.0f;
		private const float MIN_SIGHT_DOT_PRODUCT = 0.6f;
		protected float count;
		private GameObject trackedMovableGameObject;
		private float lastReportTime;

		private Camera mainCamera;
		private RectTransform clampTo;

		protected ProductPartStats DominantProduct
		{
			get;
			private set;
		}

		public float Alpha
		{
			get
			{
				return fader.alpha;
			}
		}

		public GameObject TrackedObject
		{
			get
			{
				return trackedMovableGameObject;
			}
		}

		public void Setup(Camera camera, RectTransform clampTo, GameObject trackedObject)
		{
			mainCamera = camera != null ? camera : Camera.main;
			this.clampTo = clampTo;
			count = 0;
			// Stamping the time here keeps a freshly set up label from counting as expired
			// straight away.
			lastReportTime = Time.time;
			trackedMovableGameObject = trackedObject;
		}

		public virtual void AddAmmount(	float ammount, 
										bool fluid, 
										bool outOfContainer = true,
										Dictionary<ProductPartStats, float> products = null,
										bool isFilling = false)
		{
			UpdatePosition();
			// The report time is refreshed only while the tracked object still exists, since a
			// destroyed Unity object converts to false.
			if(trackedMovableGameObject)
			{
				lastReportTime = Time.time;
			}

			count += ammount;

			// The TMP label is used when it is assigned, and the legacy Text otherwise.
			if(quantityTextTMP == null)
			{
				quantityText.text = PresentationUtils.GetProductCountString(count, fluid, true, " ");
			}
			else
			{
				quantityTextTMP.text = PresentationUtils.GetProductCountString(count, fluid, true, " ");
			}
			

			if(actionText != null)
			{
				// When not filling, out of a container gives pouring_outOf for fluids and
				// pouring_loose_products for solids, and into a container gives pouring_into. When
				// filling, the two verbs depend only on outOfContainer.
				if(!isFilling)
				{
					if(outOfContainer)
					{
						if(fluid)
						{
							actionText.text = Localization.Get("pouring_outOf");
						}
						else
						{
							actionText.text = Localization.Get("pouring_loose_products");
						}
					}
					else
					{
						actionText.text = Localization.Get("pouring_into");
					}
				}
				else
				{
					if(outOfContainer)
					{
						actionText.text = Localization.Get("DLC_CC_filling_verb1");
					}
					else
					{
						actionText.text = Localization.Get("DLC_CC_filling_verb2");
					}
				}
			}

			if(products != null)
			{
				// The product with the largest share wins. An empty dictionary yields the default
				// key, so the icon keeps its previous sprite.
				DominantProduct = products.OrderByDescending(x => x.Value).FirstOrDefault().Key;
				if(DominantProduct != null)
				{
					Sprite sprite;
					PresentationUtils.GetIcon(DominantProduct, out sprite, out _);
					icon.sprite = sprite;
				}
			}

			// The icon is hidden whenever no sprite is set.
			icon.enabled = icon.sprite != null;
		}

		private void Update()
		{
			// IsExpired is checked first, so the transform is not read once the tracked object is
			// gone. CanvasGroup keeps alpha within 0 to 1, and with fadeSpeed 1 a full fade takes
			// 1 s of unscaled time.
			if(!IsExpired() && InSight(trackedMovableGameObject.transform) && InRange(trackedMovableGameObject.transform))
			{
				fader.alpha += fadeSpeed * Time.unscaledDeltaTime;
			}
			else
			{
				fader.alpha -= fadeSpeed * Time.unscaledDeltaTime;
			}
			UpdatePosition();
		}

		private bool InSight(Transform t)
		{
			// A dot product above 0.6 means the object lies within about 53 degrees of the
			// camera's forward direction.
			return Vector3.Dot(mainCamera.transform.forward, (t.transform.position - mainCamera.transform.position).normalized) > MIN_SIGHT_DOT_PRODUCT;
		}

		private bool InRange(Transform t)
		{
			return Vector3.Distance(mainCamera.transform.position, t.position) < MAX_SHOW_DISTANCE;
		}

		public bool IsExpired()
		{
			// The label expires 1 s after the last report, or as soon as the tracked object is
			// destroyed.
			return Time.time - lastReportTime >= IDLE_EXPIRE_TIME || trackedMovableGameObject == null;
		}

		public void UpdatePosition()
		{
			if(trackedMovableGameObject == null || mainCamera == null)
			{
				return;
			}

			Vector2 targetScreenPosition = mainCamera.WorldToScreenPoint(trackedMovableGameObject.transform.position);
			Vector3 newPos;			//now the magic, no canvas scaling, resolution changing etc to take in consideration
			// The call is passed a null camera, so the screen point maps onto this rect's plane as
			// in a screen-space overlay canvas.
			RectTransformUtility.ScreenPointToWorldPointInRectangle((RectTransform)transform, targetScreenPosition, null, out newPos);

			if(clampTo != null)
			{
				transform.position = ClampRectPosition(clampTo, (RectTransform)transform, newPos);
			}
			else
			{
				transform.position = newPos;
			}
		}

		/// <summary>
		/// Offsets from the pivot to this rect's own bottom-left and top-right corners shrink the
		/// bounds so the whole rect stays inside clampTo. For example, a rect 100 wide with a
		/// centred pivot inside clampTo spanning 0 to 1920 gives x bounds of 50 to 1870. z is kept
		/// unchanged.
		/// </summary>
		private static Vector3 ClampRectPosition(RectTransform clampTo, RectTransform clamped, Vector3 newPos)
		{
			clamped.GetWorldCorners(cornersCache);
			var pos = clamped.position;
			var offsetLowLeft = pos - cornersCache[0];
			var offsetTopRight = pos - cornersCache[2];

			clampTo.GetWorldCorners(cornersCache);
			var x0 = cornersCache[0].x + offsetLowLeft.x;
			var x1 = cornersCache[2].x + offsetTopRight.x;
			var y0 = cornersCache[0].y + offsetLowLeft.y;
			var y1 = cornersCache[2].y + offsetTopRight.y;
			return new Vector3(Mathf.Clamp(newPos.x, x0, x1), Mathf.Clamp(newPos.y, y0, y1), newPos.z);
		}
	}
}
