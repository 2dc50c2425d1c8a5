/*
 * Tracks pouring feedback in two ways. ReportDelta calls route to GetInstance, which gives each
 * source GameObject one floating counter, taken from a pool of inactive instances or newly
 * instantiated. Update returns counters to the pool once they are fully faded and expired.
 * ReportPouring finds a visible matching window, a hidden one or a new one, focuses it, and then
 * passes it the product.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;
using System.Linq;

namespace CS.GUI
{
	public class GUIPouringMonitor : MonoBehaviour
	{
		[SerializeField] protected GUIPouringMonitorInstance panel;
		[SerializeField] protected Transform windowsParent;
		[SerializeField] private GUIPouringWindow windowPrefab;
		protected List<IPouringWindow> lstWindows = new List<IPouringWindow>();

		/// <summary>
		/// instancesDict maps each tracked object to its counter. Every entry is also in
		/// activeInstances until Update moves it to inactiveInstances.
		/// </summary>
		private	Dictionary<GameObject, GUIPouringMonitorInstance> instancesDict = new Dictionary<GameObject, GUIPouringMonitorInstance>();
		private List<GUIPouringMonitorInstance> activeInstances = new List<GUIPouringMonitorInstance>();
		private List<GUIPouringMonitorInstance> inactiveInstances = new List<GUIPouringMonitorInstance>();
		private RectTransform clampTo;
		private Camera camera;

		public IPouringWindow ActiveWindow
		{
			get;
			protected set;
		}

		protected virtual GameObject TargetPrefab
		{
			get
			{
				return windowPrefab.gameObject;
			}
		}

		private void Start()
		{
			camera = Camera.main;
			clampTo = (RectTransform)GUIKitchen.Me.transform;
		}

		private void Update()
		{
			// The loop runs backwards so RemoveAt does not skip the element that follows.
			for(int i = activeInstances.Count - 1; i >= 0; i--)
			{
				var item = activeInstances[i];
				// A counter is recycled only when its alpha is exactly 0 and it has expired, so it
				// is never hidden partway through a fade.
				if(item.Alpha == 0)
				{
					if(item.IsExpired())
					{
						inactiveInstances.Add(item);
						activeInstances.RemoveAt(i);
						instancesDict.Remove(item.TrackedObject);
						item.gameObject.SetActive(false);
					}
				}
			}
		}

		public virtual void ReportDelta(
									float ammount, 
									GameObject source, 
									bool fluid, 
									bool outOfContainer = true,
									Dictionary<ProductPartStats, float> products = null,
									bool isFilling = false)
		{
			// Negative amounts and a null source are ignored, while zero still creates or
			// refreshes a counter.
			if(ammount >= 0 && source != null)
			{
				GetInstance(source).AddAmmount(ammount, fluid, outOfContainer, products, isFilling);
			}
		}

		public virtual void ReportDelta(float ammount, IMovable source, bool outOfContainer = true,
										Dictionary<ProductPartStats, float> products = null)
		{
			// An amount is treated as solid for InfiniteSpiceProduct and for an InfiniteProduct
			// whose group type is Regular. Every other source counts as fluid.
			bool fluid = !(source is InfiniteSpiceProduct);
			InfiniteProduct infProd = source as InfiniteProduct;
			if(infProd != null && infProd.group.type == ProductType.Regular)
			{
				fluid = false;
			}
			if(source != null)
			{
				ReportDelta(ammount, source.gameObject, fluid, outOfContainer, products);
			}	
		}

		public virtual void ReportDeltaInfinite(float ammount, GameObject tracked, bool outOfContainer = true,
			Dictionary<ProductPartStats, float> products = null)
		{
			if(tracked != null)
			{
				// Infinite-source reports are always shown as fluid.
				ReportDelta(ammount, tracked, true, outOfContainer, products);
			}
		}

		public virtual void ReportPouring(ProductPart targetProduct, Container container, int pouredProductId)
		{
			IPouringWindow tracker = GetWindowForTarget(container, pouredProductId, targetProduct);
			FocusWindow(tracker);
			tracker.ReportProduct(targetProduct, pouredProductId);
		}

		public virtual void ReportPouring(Clickable target, int pouredProductId)
		{
			IPouringWindow tracker = GetWindowForTarget(target, pouredProductId);
			FocusWindow(tracker);
			tracker.ReportProduct(null, pouredProductId);
		}

		private GUIPouringMonitorInstance GetInstance(GameObject tracked)
		{
			GUIPouringMonitorInstance instance;
			if(instancesDict.TryGetValue(tracked, out instance))
			{
				return instance;
			}

			// The most recently pooled instance is reused first, and a new one is instantiated
			// only when the pool is empty.
			if(inactiveInstances.Count > 0)
			{
				instance = inactiveInstances.Last();
				inactiveInstances.RemoveAt(inactiveInstances.Count - 1);
			}
			else
			{
				instance = Instantiate(panel, transform);
			}

			instancesDict[tracked] = instance;
			activeInstances.Add(instance);
			// Setup resets the count and the report time, so a reused counter starts fresh.
			instance.Setup(camera, clampTo, tracked);
			instance.gameObject.SetActive(true);
			return instance;
		}

		protected IPouringWindow GetWindowForTarget(Clickable target, int pouredProductId, ProductPart targetProduct = null)
		{
			IPouringWindow showOn = null;

			// Because && binds tighter than ||, this matches either a visible window targeting
			// target, or any window, visible or not, whose Target equals targetProduct.
			showOn = lstWindows.FirstOrDefault(x => (x.Visible && x.Target == target || x.Target == targetProduct));
			if(showOn == null)
			{
				// If nothing matches, the first hidden window is reused, and a new one is created
				// only when every window is visible.
				showOn = lstWindows.FirstOrDefault(x => !x.Visible);
				if(showOn == null)
				{
					showOn = SetupNewWindow();
				}
			}
			showOn.Show(target, pouredProductId, targetProduct);
			return showOn;
		}

		protected IPouringWindow SetupNewWindow()
		{
			// Every existing window is made inactive before the new one is added. FocusWindow
			// later activates the chosen one.
			foreach(var win in lstWindows)
			{
				win.SetInactive();
			}

			// The object from the overridable TargetPrefab must carry an IPouringWindow component.
			IPouringWindow window = Instantiate(TargetPrefab, windowsParent).GetComponent<IPouringWindow>();
			lstWindows.Add(window);
			return window;
		}

		protected void FocusWindow(IPouringWindow targetWindow)
		{
			if(ActiveWindow == null || ActiveWindow != targetWindow)
			{
				ActiveWindow = targetWindow;
			}
			// SetActive is called on every report, even when the focused window does not change.
			ActiveWindow.SetActive();
		}
	}
}
