/*
 * Drives the shelter's parcel chute door. While parcels are pending it lights a diode, shows a
 * toast and plays a sound, and it shows a countdown to the nearest incoming parcel. UpdateState
 * reruns these steps whenever a parcel changes state or the parcels manager finishes loading.
 * Update refreshes the countdown each frame from the parcel chosen by HandleRecievingItems, and
 * BlinkClockText flashes the clock while parcels wait. When the player interacts, the chute
 * rotates out and back. At the turning point, pending parcels are marked received and their
 * contents go to virtual stock, limited products, spawners or a spawned parcel box.
 */
using UnityEngine;
using Parcel;
using CS.InteractableDoor;
using System.Collections;
using System;
using static CustomSpawner;
using CS;
using TMPro;
using System.Collections.Generic;
using Configuration;
using DG.Tweening;
using AssetBundles;
using DarkTonic.MasterAudio;
using Shelter.GUI;
using LanleTix;

namespace Shelter.InteractableDoor
{
    public class ShelterDoorParcelInteraction : DoorParcelInteraction
    {
		#region editorPart
		[SerializeField] private MeshRenderer diode = null;
		[SerializeField] private TMP_Text timeTillParcelText = null;
		/// <summary>
		/// Length of one blink phase in seconds: the text is hidden for half of this value and then
		/// shown for the full value.
		/// </summary>
		[SerializeField] private float blinkingOscillationTime = 0;
		[SerializeField] private TMP_ColorGradient baseColor = null;	
		[SerializeField] private TMP_ColorGradient colorWhenTimerBlinking = null;
        /// <summary>
        /// Colour applied to the diode material while any parcel is pending; white is used
        /// otherwise.
        /// </summary>
        [SerializeField] [ColorUsage(true)] private Color diodeColor = Color.white;

        [Header("Chute animation")]
        [SerializeField] private Transform chuteRotatedTransform = null;
        [SerializeField] private Vector3 targetRotation = Vector3.zero;
        [SerializeField] private float rotationDuration = 0f;
        [SerializeField] private string packageArrivedSound = null;
        [SerializeField] private float packageArrivedSoundDelay = 0f;
        [SerializeField] private string chuteInteractionSound = null;
        [SerializeField] private float chuteInteractionSoundDelay = 0f;
		#endregion

		/// <summary>
		/// Incoming parcel with the shortest time till delivery, or null when none are incoming;
		/// set by HandleRecievingItems and read by Update.
		/// </summary>
		private ParcelData incomingParcel = null;
		/// <summary>
		/// Last time written to the clock text, used to skip rewriting the text when the minutes
		/// and seconds are unchanged.
		/// </summary>
		private TimeSpan displayedTimeSpan;
        protected override ParcelsManager ParcelsManager { get { return Game.CurrentShelterGameService.Parcels; } }

		/// <summary>
		/// Handle of the running blink coroutine, or null when the clock is not blinking; Update
		/// treats null as "show the text steadily".
		/// </summary>
		private Coroutine blinkingRoutine = null;
		protected override int ParcelBoxID { get { return 5007; } }

        /// <summary>
        /// Subscribes to the static parcel state event and to the current manager's load event, and
        /// hides the clock until Update has a parcel to show.
        /// </summary>
        private void OnEnable()
        {
			ParcelData.ParcelStateChanged += ParcelData_ParcelStateChanged;
			ParcelsManager.ParcelsLoaded += UpdateState;
			this.timeTillParcelText.enabled = false; 
        }
 
         /// <summary>
         /// Unsubscribes both handlers so a disabled door no longer reacts to parcel changes.
         /// </summary>
         private void OnDisable()
        {
			ParcelData.ParcelStateChanged -= ParcelData_ParcelStateChanged;
			ParcelsManager.ParcelsLoaded -= UpdateState;
        }

		private void Update()
		{
			if (incomingParcel == null && !timeTillParcelText.IsNull())
				return;

			// TimeTillDelivery is read as seconds; for example, 127 gives a span of 2 minutes 7
			// seconds.
			UpdateIncomingParcelTime(TimeSpan.FromSeconds(incomingParcel.TimeTillDelivery));
			// While blinking, the coroutine owns the text's visibility and gradient, so the steady
			// state is set only when no blink is running.
			if (blinkingRoutine == null)
			{
				this.timeTillParcelText.enabled = true;
				this.timeTillParcelText.colorGradientPreset = baseColor;
			}
		}

		private void ParcelData_ParcelStateChanged(ParcelData parcel)
		{
			UpdateState();
		}

        /// <summary>
        /// HandleRecievingItems refreshes incomingParcel, which Update reads on later frames to
        /// drive the countdown.
        /// </summary>
        private void UpdateState()
        {
            HandleLight();
            HandleToast();
            HandleSounds();
            HandleRecievingItems();

			// With parcels pending, the clock is forced to 0:00 and starts blinking unless a blink
			// coroutine is already running.
			if (HasAnyPendingParcel())
			{
				UpdateIncomingParcelTime(TimeSpan.Zero);
				if (blinkingRoutine == null)
					blinkingRoutine = StartCoroutine(BlinkClockText());
			}
        }

        private void HandleToast()
        {
			if(ParcelsManager.PendingParcels.Count > 0)
				TemporalSingleton<GUIMainMessageToastsController>.Me.DisplayToast(Configuration.ShelterMainMessageToastsConfigurationNode.ToastTypes.ParcelReady);
        }

        private void HandleSounds()
        {
			if (ParcelsManager.PendingParcels.Count > 0)
				MasterAudio.PlaySound3DAtTransformAndForget(packageArrivedSound, transform, 1f, null, packageArrivedSoundDelay);
        }

        private void HandleLight()
        {
			if (ParcelsManager.PendingParcels.Count > 0)
			{
				diode.material.SetColor("_Color", diodeColor);
				diode.material.EnableKeyword("_EMISSION");
			}
			else
			{
				diode.material.SetColor("_Color", Color.white);
				diode.material.DisableKeyword("_EMISSION");
			}
        }

		/// <summary>
		/// Hides the text with the blinking gradient for half the oscillation time and shows it for
		/// the full time. It then starts a fresh copy of itself and stores that handle, so
		/// PerformInteraction can stop the current cycle.
		/// </summary>
		private IEnumerator BlinkClockText()
		{
			this.timeTillParcelText.enabled = false;
			this.timeTillParcelText.colorGradientPreset = colorWhenTimerBlinking;
			yield return new WaitForSeconds(blinkingOscillationTime / 2);
			this.timeTillParcelText.enabled = true;

			yield return new WaitForSeconds(blinkingOscillationTime);
			blinkingRoutine = StartCoroutine(BlinkClockText());
		}

		/// <summary>
		/// Linear scan for the smallest TimeTillDelivery. On ties the earlier parcel in the list is
		/// kept, and an empty list leaves incomingParcel null.
		/// </summary>
		private void HandleRecievingItems()
        {
			List<ParcelData> incomingParcels = ParcelsManager.IncomingParcels;

			this.incomingParcel = null;
			foreach (var item in incomingParcels)
			{
				if (this.incomingParcel == null || item.TimeTillDelivery < this.incomingParcel.TimeTillDelivery)
					this.incomingParcel = item;
			}
        }

		/// <summary>
		/// Called from the chute tween at its turning point. Each pending parcel is marked received
		/// and its elements are gathered. Virtual items, then limited or spawner items, are removed
		/// from the list, and a parcel box is spawned only for what is left.
		/// </summary>
		private void ReceiveItemsAndSpawnParcel()
		{
			List<ParcelElementData> parcelElements = new List<ParcelElementData>();
			foreach (var item in ParcelsManager.PendingParcels)
			{
				parcelElements.AddRange(item.ItemsInParcel);
				item.SetAsReceived();
			}

			ReceiveVirtualItems(parcelElements);
			MoveItemsToSpawners(parcelElements);

			if (parcelElements.Count > 0)
				SpawnParcelBox(parcelElements);
		}

        private void ReceiveVirtualItems(List<ParcelElementData> parcelElements)
        {
			List<ShelterNotificationIds> productsToNotify = new List<ShelterNotificationIds>();
			// Walks backwards so that RemoveAt does not shift elements still to be visited.
			for (int i = parcelElements.Count - 1; i >= 0; i--)
			{
				ParcelElementData item = parcelElements[i];
				if (item.PriceData.AssetBundleType == AssetBundleType.VIRTUAL)
				{
					ShelterVirtualShopItem virtualContent = Game.Configurations.Common.Prices.GetContent<ShelterVirtualShopItem>(item.PriceData);
					if (virtualContent != null)
						virtualContent.Quantity += item.Quantity;
					else
					{
						Debug.LogError($"Invalid virtual item in parcel! Id: {item.PriceData.Id}");
						return;
					}
					parcelElements.RemoveAt(i);

					// Weapon upgrades are reported with quantity 0; other virtual items report the
					// received amount.
					int quantity = 0;
					if(!(virtualContent is WeaponUpgradeShopItem))
						quantity = item.Quantity;
					ShelterNotificationIds notificationID = new ShelterNotificationIds(item.PriceData.AssetBundleType, item.PriceData.Id, quantity);
					productsToNotify.Add(notificationID);
				}
			}

			TemporalSingleton<GUIShelter>.Me.ProductNotifications.AddNotificationsToQueue(productsToNotify);
		}

		private void MoveItemsToSpawners(List<ParcelElementData> parcelElements)
        {
			List<ShelterNotificationIds> productsToNotify = new List<ShelterNotificationIds>();
			for (int i = parcelElements.Count - 1; i >= 0; i--)
			{
				ParcelElementData item = parcelElements[i];

				// Limited products go to the limited product manager. Other items go to the Dummy
				// spawner when it accepts them, and anything else stays in the list for the parcel
				// box.
				if (item.PriceData.AssetBundleType == AssetBundleType.PRODUCTS && Game.CurrentShelterGameService.LimitedProductManager.IsProductLimited(item.PriceData.Id))
				{
					Game.CurrentShelterGameService.LimitedProductManager.Add(item.PriceData.Id, item.Quantity);
					parcelElements.RemoveAt(i);
				}
				else if (Game.CurrentShelterGameService.SpawnersContent.CanItemBeMovedToSpawner(SpawnerType.Dummy, item.PriceData.Id))
				{
					Game.CurrentShelterGameService.SpawnersContent.ChangeSpawnerContentCount(SpawnerType.Dummy, item.PriceData.Id, item.Quantity);
					parcelElements.RemoveAt(i);
				}

				// A notification is queued for every element visited, whether it was moved or left
				// for the box.
				ShelterNotificationIds notificationID = new ShelterNotificationIds(item.PriceData.AssetBundleType, item.PriceData.Id, item.Quantity);
				productsToNotify.Add(notificationID);
			}

			TemporalSingleton<GUIShelter>.Me.ProductNotifications.AddNotificationsToQueue(productsToNotify);
		}

		protected override void PerformInteraction(ParcelData p)
        {
			// Play sound
			MasterAudio.PlaySound3DAtTransformAndForget(chuteInteractionSound, transform, 1f, null, chuteInteractionSoundDelay);

            // Perform animation
            Sequence sequence = DOTween.Sequence();
            // The starting angles are captured before the tween so that the second step returns
            // the chute to where it began.
            Vector3 startingRotation = this.chuteRotatedTransform.localEulerAngles;
            sequence.Append(this.chuteRotatedTransform.DOLocalRotate(this.targetRotation, this.rotationDuration));
            // Items are received between the two rotations, once the outward turn completes.
            sequence.AppendCallback(ReceiveItemsAndSpawnParcel);
            sequence.Append(this.chuteRotatedTransform.DOLocalRotate(startingRotation, this.rotationDuration));

			// Interacting stops the blinking and hides the clock text.
			if (blinkingRoutine != null)
			{
				StopCoroutine(blinkingRoutine);
				this.blinkingRoutine = null;
				timeTillParcelText.enabled = false;
			}
        }

		private void UpdateIncomingParcelTime(TimeSpan span)
		{
			// Only the minutes and seconds components are compared and shown, so hours are not
			// displayed; 2 minutes 7 seconds is written as "2:07".
			if (span.Seconds != displayedTimeSpan.Seconds || span.Minutes != displayedTimeSpan.Minutes)
			{
				displayedTimeSpan = span;
				this.timeTillParcelText.text = span.Minutes.ToString().PadLeft(1, '0') + ":" + span.Seconds.ToString().PadLeft(2, '0');
			}
		}
	}
}
