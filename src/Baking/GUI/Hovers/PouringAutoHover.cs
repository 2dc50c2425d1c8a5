/*
 * Drives a hover window that shows what is being poured and where it goes during a pour. Show and
 * SetData bind a target (a container, a presentable object, a loose product part, a measuring cup
 * and others) and a poured product id, and they set up the container header, a mixture row, a
 * fluid row and pooled per-product rows. Each frame, Update recomputes the poured amounts from the
 * target's live stats for as long as the window is active. After activeStateDuration it may run a
 * fade-and-merge animation that folds the fluid row into the mixture row. It then dims the window
 * to inactiveStateAlpha, fades it to zero over fadeDuration and hides it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace Baking.GUI.Hovers
{
	public class PouringAutoHover : MonoBehaviour, IPouringWindow
	{
		#region Fields And Properties
		[SerializeField]
		private AutoLocalizedTextMeshProUGUI containerName;
		[SerializeField]
		private Image containerIcon;
		[SerializeField]
		private Image looseProductIcon;
		[SerializeField]
		private Sprite genericLiquidIcon;
		[SerializeField]
		private Sprite genericSpicesIcon;
		[SerializeField]
		private Transform contentParent;
		[SerializeField]
		private PouringAutoHoverElement elementPrefab;
		[SerializeField]
		private PouringAutoHoverElement mixtureElement;
		[SerializeField]
		private PouringAutoHoverElement fluidElement;

		[SerializeField]
		private CanvasGroup fader;
		/// <summary>
		/// Alpha applied by SetInactive; the Update fade starts from this value.
		/// </summary>
		[SerializeField]
		private float inactiveStateAlpha = 0.805f;
		/// <summary>
		/// Seconds of activeTime before Update ends the active state, through the merge animation
		/// or directly.
		/// </summary>
		[SerializeField]
		private float activeStateDuration = 1f;
		[SerializeField]
		private float fadeDuration = 1.5f;
		/// <summary>
		/// Duration of each half of AnimateMixtureJoin, so the full merge takes twice this value.
		/// </summary>
		[SerializeField]
		private float mixtureJoinDuration = 0.3f;

		/// <summary>
		/// Pool of per-product rows: Hide deactivates them and ReportProduct reuses inactive ones
		/// before instantiating new ones, so the list only grows.
		/// </summary>
		protected List<PouringAutoHoverElement> lstElements = new List<PouringAutoHoverElement>();
		private List<Sequence> animationTweens = new List<Sequence>();

		private Container targetContainer;
		private int pouredProductId = default(int);

		/// <summary>
		/// Baseline quantity recorded when the target is bound; Update subtracts it so the fluid
		/// row shows only what was poured since then.
		/// </summary>
		private float startMixtureAmount;
		/// <summary>
		/// Unscaled seconds since the last SetActive or merge start, and the clock for both the
		/// active period and the fade-out.
		/// </summary>
		private float activeTime;
		private Coroutine animationRoutine;
		public Clickable Target { get; private set; }

		public Container TargetContainer
		{
			get => targetContainer;
			// Assigning null hides both the mixture and fluid rows; any other value refreshes the
			// mixture row from the container's stats and shows the fluid row.
			private set
			{
				targetContainer = value;
				if (targetContainer == null)
				{
					mixtureElement.Hide();
					fluidElement.Hide();
					return;
				}
				SetMixtureData();
				fluidElement.Show();
			}
		}

		public int PouredProductID
		{
			get => pouredProductId;
			// The fluid row shows only when a container is bound, so SetData assigns the
			// targetContainer field before this setter runs.
			private set
			{
				pouredProductId = value;
				if (TargetContainer != null)
				{
					fluidElement.SetFluidData(pouredProductId);
					fluidElement.Show();
				}
				else
				{
					fluidElement.Hide();
				}
			}
		}

		public bool Visible { get; set; }

		public bool Active { get; private set; }
		#endregion

		#region Public Behaviour
		/// <summary>
		/// Calling again with the same product while visible is a no-op and does not restart the
		/// active timer; a different product hides the pooled rows first and then rebinds.
		/// </summary>
		public void Show(Clickable target, int pouredProductId, ProductPart targetProduct = null)
		{
			if (Visible)
			{
				if (pouredProductId == PouredProductID)
					return;

				HideElements();
			}

			Visible = true;
			gameObject.SetActive(true);
			SetActive();
			SetData(target, pouredProductId, targetProduct);
		}

		public void Hide()
		{
			if (!Visible)
				return;

			Visible = false;
			gameObject.SetActive(false);
			HideElements();
		}

		private void HideElements()
		{
			foreach (var element in lstElements)
				element.Hide();
		}

		/// <summary>
		/// Chooses header text and icons from the bound target, checked in this order: container,
		/// IUIPresentable, loose ProductPart, MeasuringCup.
		/// </summary>
		private void UpdateTargetUIPresentation()
		{
			if (targetContainer != null)
			{
				containerName.text = $"container_{targetContainer.id}";

				containerIcon.gameObject.SetActive(true);
				containerIcon.sprite = targetContainer.GetIcon();
				if (!looseProductIcon.IsNull())
					looseProductIcon.gameObject.SetActive(false);
			}
			else if (Target is IUIPresentable target)
			{
				containerName.text = target.PresentationNameLocalizationKey;
				containerIcon.sprite = target.PresentationIcon;
				
				containerIcon.gameObject.SetActive(true);
				if (!looseProductIcon.IsNull())
					looseProductIcon.gameObject.SetActive(false);
			}
			else if (Target is ProductPart)
			{
				// The header is set only for spice or liquid groups; for any other type the
				// previous text and sprite remain.
				var productGroup = TemporalSingleton<ProductsManager>.Me.GetProductGroup(pouredProductId);
				if (productGroup.type.Is(ProductType.Spice))
				{
					containerIcon.sprite = null;
					if (!looseProductIcon.IsNull())
					{
						looseProductIcon.gameObject.SetActive(true);
						looseProductIcon.sprite = genericSpicesIcon;
					}
					containerName.text = "DLC_Shelter_spice";
				}
				else if (productGroup.type.Is(ProductType.Liquid))
				{
					if (!looseProductIcon.IsNull())
					{
						looseProductIcon.gameObject.SetActive(true);
						looseProductIcon.sprite = genericLiquidIcon;
					}
					containerIcon.sprite = null;
					containerName.text = "DLC_Shelter_liquid";
				}
			}
			else if (Target is MeasuringCup measuringCup)
			{
				if (!looseProductIcon.IsNull())
				{
					looseProductIcon.gameObject.SetActive(true);
					looseProductIcon.sprite = genericLiquidIcon;
				}
				containerIcon.sprite = measuringCup.icon;
				containerName.text = Localization.Get("tool_" + measuringCup.AssetId);
			}
			else
			{
				// An unrecognised target clears the header and returns before the final icon
				// toggle, so the container icon keeps its previous active state.
				if (!looseProductIcon.IsNull())
					looseProductIcon.gameObject.SetActive(false);
				containerIcon.sprite = null;
				containerName.text = "";
				Debug.LogError("No proper argument was passed, early return");
				return;
			}
			// Hides the container icon whenever the branch above left no sprite, as in both
			// loose-product cases.
			containerIcon.gameObject.SetActive(containerIcon.sprite != null);
		}
		#endregion

		#region Active State Behaviour
		/// <summary>
		/// Restarts the active period and, if a merge animation is running, cancels it and brings
		/// every row back to full alpha over 0.1s.
		/// </summary>
		public void SetActive()
		{
			Active = true;
			fader.alpha = 1f;
			activeTime = 0f;

			if (animationRoutine != null)
			{
				Game.Coroutines.StopCoroutine(animationRoutine);
				animationRoutine = null;
				foreach (var tween in animationTweens)
					tween.Kill();
				animationTweens.Clear();
				
				mixtureElement.AnimationTween.Kill();
				mixtureElement.FadeText(1f, 0.1f);
				fluidElement.Fader.DOFade(1f, 0.1f);
				foreach (var element in lstElements)
					element.Fader.DOFade(1f, 0.1f);
			}
		}

		/// <summary>
		/// The guard keeps repeated calls from resetting the alpha to inactiveStateAlpha during the
		/// fade-out.
		/// </summary>
		public void SetInactive()
		{
			if (!Active)
				return;

			Active = false;
			fader.alpha = inactiveStateAlpha;
		}
		#endregion

		#region  Data Reporting
		public void SetData(Clickable target, int pouredProductId, ProductPart targetProduct = null)
		{
			// The field is written before the property setters because TargetContainer's setter
			// calls SetMixtureData, which reads pouredProductId.
			this.pouredProductId = pouredProductId;
			if (target == null)
			{
				Target = targetProduct;
				// The fields are assigned directly so that the PouredProductID setter below
				// already sees the new container through the TargetContainer getter.
				targetContainer = null;
			}
			else
			{
				Target = target;
				targetContainer = target as Container;
			}
			PouredProductID = pouredProductId;
			// Passing the field back through the property setter triggers SetMixtureData and shows
			// the fluid row, or hides both rows when the value is null.
			TargetContainer = targetContainer;
			UpdateTargetUIPresentation();
		}
		
		/// <summary>
		/// Fills the mixture row and records startMixtureAmount from the container's
		/// positive-quantity stats, and withToggle controls whether the row is also shown or
		/// hidden.
		/// </summary>
		private void SetMixtureData(bool withToggle = true)
		{
			var productPartStats = targetContainer.virtualProductPartStats.FirstOrDefault(x => x.productID == Constants.Me.fluidInfos.MixtureID && x.quantity > 0);
			if (productPartStats != null)
			{
				var product = TemporalSingleton<ProductsManager>.Me.GetProductGroup(pouredProductId);
				if (product.type.Is(ProductType.Spice))
				{
					if (productPartStats.takenFlavours.ContainsKey(pouredProductId))
					{
						var takenProduct = productPartStats.takenFlavours.FirstOrDefault(x => x.Key == pouredProductId);
						// For a poured spice, the baseline is its flavour value scaled by 0.01 and
						// rounded, so 340 becomes 3.
						startMixtureAmount = Mathf.Round(takenProduct.Value * 0.01f);
					}
					else
					{
						startMixtureAmount = 0;
					}
				}
				else
				{
					startMixtureAmount = Mathf.Round(productPartStats.quantity);
				}
				
				var actualMixtureId = Constants.Me.fluidInfos.MixtureID;
				var processed = false;
				// A mixture with a single flavour that counts as a product is shown as that
				// product, with its quantity scaled by 0.001, so 500 becomes 0.5.
				if (productPartStats.takenFlavours.Count == 1)
				{
					actualMixtureId = productPartStats.takenFlavours.ElementAt(0).Key;
					if (TemporalSingleton<ProductsManager>.Me.GetProductGroup(actualMixtureId).type.IsProduct())
					{
						mixtureElement.SetMixtureData(actualMixtureId, productPartStats.quantity * .001f);
						processed = true;
					}
				}

				if (processed == false)
				{
					mixtureElement.SetMixtureData(actualMixtureId, productPartStats.quantity);
				}

				if (withToggle)
					mixtureElement.Show();
			}
			else
			{
				// When no mixture exists, the row shows the stat of the poured product itself, if
				// the container has some.
				var actualStats = TargetContainer.virtualProductPartStats.FirstOrDefault(x => x.productID == PouredProductID && x.quantity > 0);
				if (actualStats != null)
				{
					startMixtureAmount = Mathf.Round(actualStats.quantity);
					var setQuantity = actualStats.quantity;
					// Liquid quantities are divided by 1000 for display, while the baseline keeps
					// the unscaled rounded value.
					if (actualStats.type == ProductType.Liquid)
						setQuantity /= 1000f;
					
					mixtureElement.SetMixtureData(actualStats.productID, setQuantity);
					if (withToggle)
						mixtureElement.Show();
				}
				else
				{
					startMixtureAmount = 0;
					if (withToggle)
						mixtureElement.Hide();
				}
			}
		}
		
		/// <summary>
		/// A null target updates only the fluid row; otherwise an active row already showing the
		/// product is updated in place, and if there is none an inactive pooled row or a new
		/// instance is filled.
		/// </summary>
		public void ReportProduct(ProductPart targetProduct, int pouredProductId)
		{
			if (targetProduct == null)
			{
				fluidElement.SetFluidData(pouredProductId);
				return;
			}
			
			PouringAutoHoverElement targetElement = null;
			targetElement = GetMatchingListElement(targetProduct);
			if (targetElement != null)
			{
				targetElement.SetProduct(targetProduct);
				return;
			}
			
			targetElement = lstElements.FirstOrDefault(x => x.Active == false);
			if(targetElement != null)
				targetElement.Show();
			else
				targetElement = SetupNewElement();
			targetElement.SetData(targetProduct, pouredProductId);
		}

		protected virtual PouringAutoHoverElement GetMatchingListElement(ProductPart targetProduct)
		{
			// Rows match on product group id, and only active rows are considered, so hidden rows
			// are left for recycling.
			return lstElements.FirstOrDefault(x => x.Active && x.TargetProducts.id == targetProduct.ID);
		}

		private PouringAutoHoverElement SetupNewElement()
		{
			var newElement = Instantiate(elementPrefab, contentParent);
			lstElements.Add(newElement);
			return newElement;
		}
		#endregion

		#region Mixture Animation
		/// <summary>
		/// Fades out the fluid and list rows and the mixture text over the first half and fades
		/// them back in over the second. At the halfway point it adds the fluid amount to the
		/// mixture baseline, refreshes the mixture row without toggling it, and hides the fluid
		/// row.
		/// </summary>
		private IEnumerator AnimateMixtureJoin(float duration, System.Action onComplete)
		{
			activeTime = 0f;
			// The mixture name fades only when the mixture and fluid show different product
			// groups, and its quantity fades only when something was poured.
			mixtureElement.FadeText(0f, duration, mixtureElement.PouredProducts != fluidElement.PouredProducts, fluidElement.PouredAmount > 0);
			var sequence = DOTween.Sequence();
			sequence.Join(fluidElement.Fader.DOFade(0f, duration)).Append(fluidElement.Fader.DOFade(1f, duration));
			animationTweens.Add(sequence);
			foreach (var element in lstElements)
			{
				sequence = DOTween.Sequence();
				sequence.Join(element.Fader.DOFade(0f, duration)).Append(element.Fader.DOFade(1f, duration));
				animationTweens.Add(sequence);
			}
			yield return new WaitForSeconds(duration);
			
			mixtureElement.FadeText(1f, duration);
			startMixtureAmount = mixtureElement.PouredAmount + fluidElement.PouredAmount;
			SetMixtureData(false);
			fluidElement.Hide();

			yield return new WaitForSeconds(duration);
			
			onComplete?.Invoke();
			// Clearing the handle allows Update or SetActive to treat the merge as finished.
			animationRoutine = null;
			animationTweens.Clear();
		}
		#endregion
		
		#region Update Behaviour
		private void Update()
		{
			// The timer runs in both states and uses unscaled time, so it keeps counting while the
			// game is paused or time-scaled.
			activeTime += Time.unscaledDeltaTime;
			if (Active)
			{
				if (TargetContainer != null)
				{
					var mixtureStats = TargetContainer.virtualProductPartStats.FirstOrDefault(x => x.productID == Constants.Me.fluidInfos.MixtureID && x.quantity > 0);
					if (mixtureStats != null)
					{
						// True once the mixture reaches the container's maximum fluid volume; it
						// is then relabelled as the generic mixture.
						var fitInContainer = mixtureStats.quantity >= TargetContainer.FluidsMaxVolume;
						if (fluidElement.PouredProducts.type.Is(ProductType.Spice))
						{
							if (mixtureStats.takenFlavours.ContainsKey(fluidElement.PouredProducts.id))
							{
								var takenProduct = mixtureStats.takenFlavours.FirstOrDefault(x => x.Key == fluidElement.PouredProducts.id);
								// The spice amount shown is the flavour value times 0.01 minus the
								// baseline, so 520 with a baseline of 3 gives 2.2.
								fluidElement.UpdateFluidElement(takenProduct.Value * 0.01f - startMixtureAmount);
							}
							else
							{
								fluidElement.UpdateFluidElement(0);
							}
						}
						else
						{
							// With a baseline of 200 and a current mixture quantity of 350, the
							// row shows 150; UpdateFluidElement clamps negative results to 0.
							fluidElement.UpdateFluidElement(mixtureStats.quantity - startMixtureAmount);
							if (fitInContainer && mixtureStats.takenFlavours.Count > 1 && mixtureElement.gameObject.activeSelf)
							{
								mixtureElement.SetMixtureData(Constants.Me.fluidInfos.MixtureID, mixtureElement.PouredAmount);
							}
						}
					}
					else
					{
						var targetQuantity = TargetContainer.virtualProductPartStats.FirstOrDefault(x => x.productID == fluidElement.PouredProducts.id && x.quantity > 0);
						if (targetQuantity != null)
						{
							fluidElement.UpdateFluidElement(targetQuantity.quantity - startMixtureAmount);
						}
						else
						{
							fluidElement.UpdateFluidElement(0);
						}
					}
				}

				RefreshLooseProduct();
				RefreshDoughDispenser();
				RefreshPizzaSauceMachine();

			foreach (var element in lstElements)
				element.UpdateProductElement();

				// The active period ends only when no merge is already running, and the merge
				// plays only when the mixture row is visible; it then calls SetInactive when it
				// finishes.
				if (activeTime >= activeStateDuration)
				{
					if (animationRoutine == null)
					{
						if (mixtureElement.Active)
						{
							animationRoutine = Game.Coroutines.StartCoroutine(
								AnimateMixtureJoin(mixtureJoinDuration, SetInactive));
						}
						else
						{
							SetInactive();
						}
					}
				}
			}
			else
			{
				// Mathf.Lerp clamps t, so with the defaults 0.805, 1 and 1.5 the alpha is 0.4025
				// at activeTime 1.75 and reaches 0 at 2.5. Because the merge reset activeTime to
				// 0, the alpha holds at 0.805 until activeTime passes 1 again.
				fader.alpha = Mathf.Lerp(inactiveStateAlpha, 0f, (activeTime - activeStateDuration) / fadeDuration);
				if (activeTime >= activeStateDuration + fadeDuration)
					Hide();
			}
		}

		private void RefreshLooseProduct()
		{
			if (fluidElement.PouredProducts != null && fluidElement.IsLooseProduct)
			{
				if (TargetContainer != null)
				{
					// Loose product in a container is the sum of its parts' quantities divided by
					// 1000.
					fluidElement.UpdateFluidElement(TargetContainer.Parts.Where(p => p.stats.productID == fluidElement.PouredProducts.id).Sum(p => p.Quantity) / 1000f);
					return;
				}
				if (Target is MeasuringCup measuringCup)
				{
					fluidElement.UpdateFluidElement(measuringCup.LooseProductGrams / 1000f);
				}
			}
		}

		private void RefreshDoughDispenser()
		{
			if (Target is BakingDoughDispenser bakingDoughDispenser)
			{
				fluidElement.UpdateFluidElement(bakingDoughDispenser.DoughMilliliters);
			}
		}

		private void RefreshPizzaSauceMachine()
		{
			if (Target is Pizza.PizzaSauceMachine pizzaSauceMachine)
			{
				var pouredProduct = TemporalSingleton<ProductsManager>.Me.GetProductGroup(PouredProductID);
				if (pouredProduct != null && pizzaSauceMachine.CurrentIngredients.TryGetValue(PouredProductID, out var quantity))
				{
					// Loose products and garnishes are stored in the machine in larger units and
					// divided by 1000; other ingredients are shown unchanged.
					if (pouredProduct.type == ProductType.LooseProduct || pouredProduct.type == ProductType.Garnish)
					{
						quantity /= 1000f;
					}

					fluidElement.UpdateFluidElement(quantity);
				}
			}
		}
		#endregion
	}
}
