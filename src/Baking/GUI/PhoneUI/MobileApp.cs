/*
 * A phone app window that grows out of its launch button. It starts hidden at the button's
 * position with zero scale and alpha. Show and Hide tween position, scale and fade over
 * PhoneController's toggle time, while ForceShow and ForceHide snap instantly. The app owns a set
 * of MobileAppView pages and tracks one current view, wiring each view's show callbacks so that
 * showing one view hides the previous one. ConnectAppLaunchButton must be called before InitView,
 * because InitApp and both hide paths read the button's position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Baking.GUI.PhoneUI
{
	[RequireComponent(typeof(RectTransform))]
	[RequireComponent(typeof(CanvasGroup))]
	public class MobileApp : GUISingleInitWindow, IMobileApp
	{
		[SerializeField] protected MobileAppData appData;

		[SerializeField] private MobileAppView defaultAppView;

		[SerializeField] private List<MobileAppView> allAppViews;

		private GameObject appObject;

		private RectTransform appViewTransform;

		private CanvasGroup appFader;

		protected MobileAppButton appButton;

		public Action OnClose;

		public Action OnOpen;

		private MobileAppView currentView;

		public MobileAppData AppData => appData;

		public virtual bool ClosePhoneOnClose { get; set; }

		public MobileAppView DefaultView
		{
			get
			{
				return defaultAppView;
			}
			protected set
			{
				defaultAppView = value;
			}
		}

		/// <summary>
		/// Falls back to defaultAppView whenever no view has been set.
		/// </summary>
		public MobileAppView CurrentView
		{
			get
			{
				if (currentView == null)
				{
					currentView = defaultAppView;
				}
				return currentView;
			}
			set
			{
				currentView = value;
			}
		}

		public MobileAppView PreviousView { get; private set; }

		public List<MobileAppView> AllViews
		{
			get
			{
				return allAppViews;
			}
			protected set
			{
				allAppViews = value;
			}
		}

		public string Name => Localization.Get(appData.nameLocID);

		public MobileAppButton AppButton => appButton;

		public void ConnectAppLaunchButton(MobileAppButton button)
		{
			appButton = button;
		}

		/// <summary>
		/// Replaces the base window's Start and Update with no-ops.
		/// </summary>
		protected override void Start()
		{
		}

		protected override void Update()
		{
		}

		protected override void InitView()
		{
			base.InitView();
			InitApp();
			// View Init is deferred one frame; each view's parent app is already set in InitApp
			// before then.
			global::Game.Coroutines.StartWaitForNextFrame(InitAppViews);
		}

		public virtual void Deinit()
		{
		}

		private void InitApp()
		{
			appObject = base.gameObject;
			appViewTransform = appObject.GetComponent<RectTransform>();
			appFader = appObject.GetComponent<CanvasGroup>();
			appObject.SetActive(value: false);
			appViewTransform.localPosition = appButton.transform.localPosition;
			appViewTransform.localScale = Vector3.zero;
			appFader.alpha = 0f;
			foreach (MobileAppView allAppView in allAppViews)
			{
				allAppView.SetParentApp(this);
			}
		}

		private void InitAppViews()
		{
			foreach (MobileAppView allAppView in allAppViews)
			{
				allAppView.Init();
			}
			foreach (MobileAppView v in allAppViews)
			{
				// Each closure captures its own v. When v shows and is not already current, the
				// old view hides in the opposite direction (toLeft true hides with false) and v
				// becomes current.
				v.OnShow = delegate(bool toLeft)
				{
					if (CurrentView != v)
					{
						CurrentView.Hide(!toLeft);
						CurrentView = v;
					}
				};
				v.OnForceShow = delegate
				{
					if (CurrentView != v)
					{
						CurrentView.ForceHide();
						CurrentView = v;
					}
				};
			}
		}

		/// <summary>
		/// PreviousView records the view that was active before the switch; Hide and ForceHide
		/// return to it when the shown view has HideOnPhoneClose. Every view matching T is
		/// force-shown, not only the first.
		/// </summary>
		public void ForceOpenView<T>() where T : MobileAppView
		{
			PreviousView = CurrentView;
			foreach (MobileAppView allAppView in allAppViews)
			{
				if (allAppView is T)
				{
					allAppView.ForceShow();
				}
			}
		}

		/// <summary>
		/// The argument is ignored; only its type T selects the view.
		/// </summary>
		public void ForceOpenView<T>(T view) where T : MobileAppView
		{
			ForceOpenView<T>();
		}

		public T GetView<T>() where T : MobileAppView
		{
			foreach (MobileAppView allAppView in allAppViews)
			{
				if (allAppView is T)
				{
					return allAppView as T;
				}
			}
			// Logs and returns null when no view matches, so callers must check for null.
			Debug.LogError($"View not found:\n- doesn't exist in current scene\n- not referenced in {GetType()}'s allAppViews");
			return null;
		}

		/// <summary>
		/// The current view is force-shown immediately while the window tweens in; OnOpen fires
		/// only once the fade reaches full alpha.
		/// </summary>
		public override void Show(Action onBack = null, Action onHide = null)
		{
			OnOpenApp();
			base.Show(onBack, onHide);
			appViewTransform.DOLocalMove(Vector3.zero, PhoneController.Me.AppToggleTime);
			appViewTransform.DOScale(Vector3.one, PhoneController.Me.AppToggleTime);
			appFader.DOFade(1f, PhoneController.Me.AppToggleTime).OnComplete(delegate
			{
				OnOpen?.Invoke();
			});
			CurrentView.ForceShow();
		}

		public void ForceShow()
		{
			OnOpenApp();
			base.Show(null, null);
			appViewTransform.localPosition = Vector3.zero;
			appViewTransform.localScale = Vector3.one;
			appFader.alpha = 1f;
			CurrentView.ForceShow();
		}

		public override void Hide()
		{
			appViewTransform.DOLocalMove(appButton.transform.localPosition, PhoneController.Me.AppToggleTime);
			appViewTransform.DOScale(Vector3.zero, PhoneController.Me.AppToggleTime);
			// The base window hides and OnClose fires only when the fade-out completes, while the
			// view reset and OnCloseApp run immediately.
			appFader.DOFade(0f, PhoneController.Me.AppToggleTime).OnComplete(delegate
			{
				base.Hide();
				OnClose?.Invoke();
			});
			CurrentView.ForceHide();
			if (CurrentView.HideOnPhoneClose)
			{
				// A view marked HideOnPhoneClose is not reopened next time; the app returns to
				// PreviousView or, if there is none, to DefaultView.
				CurrentView = ((PreviousView != null) ? PreviousView : DefaultView);
			}
			OnCloseApp();
		}

		public void ForceHide()
		{
			appViewTransform.localPosition = appButton.transform.localPosition;
			appViewTransform.localScale = Vector3.zero;
			appFader.alpha = 0f;
			CurrentView.ForceHide();
			if (CurrentView.HideOnPhoneClose)
			{
				CurrentView = ((PreviousView != null) ? PreviousView : DefaultView);
			}
			OnCloseApp();
		}

		/// <summary>
		/// Counts the notification parent types that have a view of exactly that type. Each type
		/// counts once however many views match, and subclasses do not match.
		/// </summary>
		public int GetNotificationsInApp()
		{
			int count = 0;
			foreach (Type notificationParent in global::Game.KitchenServices.MobileNotifications.NotificationParents)
			{
				if (allAppViews.Any((MobileAppView x) => x.GetType() == notificationParent))
				{
					count++;
				}
			}
			return count;
		}

		protected virtual void OnOpenApp()
		{
			// Clears the EventSystem selection so no control stays selected as the app opens.
			EventSystem.current.SetSelectedGameObject(null);
		}

		protected virtual void OnCloseApp()
		{
		}

		public virtual void OnPhoneHidden()
		{
			// Reads the backing field so DefaultView is not substituted when no view was ever set.
			if (currentView != null)
			{
				currentView.OnPhoneHidden();
			}
		}
	}
}
