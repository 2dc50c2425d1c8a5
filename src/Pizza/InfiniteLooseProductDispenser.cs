using DarkTonic.MasterAudio;
using Sushi;
using UnityEngine;

namespace Pizza
{
	/// <summary>
	/// Dispenses loose product from an infinite source that opens and closes like a bottle, and
	/// throws what it sends with a set force and direction. duringOpenClose is set at the start of
	/// each open or close and cleared in its end callback, so AddingReady is false until the
	/// animation has finished and the dispenser is open. Closing also ends any adding in progress.
	/// </summary>
	public class InfiniteLooseProductDispenser : InfiniteFluidProduct
	{
		[Header("loose product data")]
		[SerializeField]
		private float throwForce;

		[SerializeField]
		private Vector3 forceDirection;

		private bool duringOpenClose;

		private InputListener inputListener;

		public override bool AddingReady
		{
			get
			{
				if (IsOpened)
				{
					return !duringOpenClose;
				}
				return false;
			}
		}

		public override void Awake()
		{
			base.Awake();
			inputListener = GetComponent<InputListener>();
		}

		public override void OnLeftClick()
		{
			base.OnLeftClick();
			if (inputListener != null)
			{
				// A click is also sent on through the optional InputListener, if one is found in
				// Awake.
				inputListener.RaiseClicked();
			}
		}

		protected override VirtualProductTransporter CreateVirtualTransporter()
		{
			VirtualLooseProductTransporter virtualLooseProductTransporter = gameObject.AddComponent<VirtualLooseProductTransporter>();
			virtualLooseProductTransporter.Initialize(throwForce, forceDirection);
			return virtualLooseProductTransporter;
		}

		public override void OpenCloseBottle(System.Action onEnd = null)
		{
			duringOpenClose = true;
			if (!string.IsNullOrEmpty(customOpenCapSound))
			{
				MasterAudio.PlaySound3DAtTransform(customOpenCapSound, base.transform);
			}
			OnBeforeOpen(delegate
			{
				duringOpenClose = false;
				// Toggles the state only when the open animation callback runs; a toggle that
				// leaves it closed stops adding.
				IsOpened = !IsOpened;
				if (!IsOpened)
				{
					EndAdd();
				}
				onEnd?.Invoke();
			});
		}

		public override void ForceClose()
		{
			duringOpenClose = true;
			OnBeforeClose(delegate
			{
				duringOpenClose = false;
				IsOpened = false;
				EndAdd();
			});
		}

		public override void ForceOpen()
		{
			duringOpenClose = true;
			OnBeforeOpen(delegate
			{
				duringOpenClose = false;
				IsOpened = true;
			});
		}
	}
}
