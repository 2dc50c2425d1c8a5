/*
 * Holds the sushi mode's GUI windows and popups, set in the Unity inspector, and exposes each one
 * through a read-only property, so other code can reach them but cannot reassign them. The
 * RequireComponent attribute makes Unity add a GUIKitchen component to the same GameObject when
 * this one is added. No logic runs here.
 */
using CS.GUI;
using JetBrains.Annotations;
using Sushi.GUI.Notifications;
using UnityEngine;
using UnityEngine.Serialization;

namespace Sushi.GUI
{
	[RequireComponent(typeof(GUIKitchen))]
	public class GUISushi : MonoBehaviour
	{
		#region Fields

		[Header("GUI Sushi Elements")]
		[SerializeField, UsedImplicitly]
		private GUISushiCutting slicingIndicator;

		[SerializeField, UsedImplicitly]
		private GUIInputSequenceMinigame inputSequenceMinigame;

		[SerializeField, UsedImplicitly]
		private GUISushiCustomersTrendDebug customersTrendDebug;

		[SerializeField, UsedImplicitly]
		private DaySummary.GUISushiDaySummary daySummary;

		[SerializeField, UsedImplicitly]
		private GUISushiGrating sushiGrating;

		/// <summary>
		/// FormerlySerializedAs lets Unity load a reference saved in scenes or prefabs under the
		/// name welcomePopup into this field.
		/// </summary>
		[FormerlySerializedAs("welcomePopup"), SerializeField, UsedImplicitly]
		private GUISushiNotificationPopup notificationPopup;

		[SerializeField, UsedImplicitly]
		private GUISushiLevelUpPopup levelUpPopup;

		[SerializeField, UsedImplicitly]
		private GUINotificationsController notificationsController;

		[SerializeField, UsedImplicitly]
		private GUISushiBlackBeltPopup blackBeltPopup;

		#endregion

		#region Properties

		public GUISushiCutting SlicingIndicator => slicingIndicator;

		public GUIInputSequenceMinigame InputSequenceMinigame => inputSequenceMinigame;

		public GUISushiCustomersTrendDebug CustomersTrendDebug => customersTrendDebug;

		public DaySummary.GUISushiDaySummary DaySummary => daySummary;

		public GUISushiGrating SushiGrating => sushiGrating;

		public GUISushiNotificationPopup NotificationPopup => notificationPopup;

		public GUINotificationsController NotificationsController => notificationsController;

		public GUISushiLevelUpPopup LevelUpPopup => levelUpPopup;

		public GUISushiBlackBeltPopup BlackBeltPopup => blackBeltPopup;

		#endregion
	}
}
