/*
 * Shows a popup while a product is poured into a container or onto loose products. The header
 * shows the container's name and icon. mixtureElement shows what is already in the container,
 * fluidElement shows the amount poured this session, and pooled rows in lstElements show each
 * product being hit. Show and SetData pick the target; the TargetContainer and PouredProductId
 * setters refresh the header and elements. SetMixtureData stores startMixtureAmount so Update can
 * display only the newly poured part. While Active, Update refreshes amounts; after
 * activeStateDuration it either plays AnimateMixtureJoin or goes straight inactive, then fades out
 * and hides. Show calls SetActive, which restarts this timer.
 */
namespace CS.GUI
{
    using DG.Tweening;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    using LanleTix;

    public class GUIPouringWindow : MonoBehaviour, IPouringWindow
    {
        [Header("Window data")]
        [SerializeField]
        private AutoLocalizedText containerName;
        [SerializeField]
        private Image containerIcon;
        [SerializeField]
        private Transform contentParent;
        [SerializeField]
        private GUIPouringWindowElement elementPrefab;
        [SerializeField]
        private GUIPouringWindowElement mixtureElement;
        [SerializeField]
        private GUIPouringWindowElement fluidElement;

        private Container targetContainer;
        private int pouredProductId;
        /// <summary>
        /// Baseline amount already in the container when pouring started or after the last join;
        /// Update subtracts it so fluidElement shows only what was added since.
        /// </summary>
        private float startMixtureAmount;

        /// <summary>
        /// Pool of per-product rows; hidden rows are reused, and new ones are instantiated only
        /// when none are free.
        /// </summary>
        private List<GUIPouringWindowElement> lstElements = new List<GUIPouringWindowElement>();

        [Header("Window fading")]
        [SerializeField]
        private float inactiveStateAlpha = 0.805f;
        /// <summary>
        /// Seconds, on unscaled time, that the window stays active after the last SetActive. It
        /// then fades over fadeDuration; with defaults it is hidden 4 seconds after the last pour.
        /// </summary>
        [SerializeField]
        private float activeStateDuration = 1f;
        [SerializeField]
        private float fadeDuration = 3f;
        [SerializeField]
        private float mixtureJoinDuration = 0.3f;

        [SerializeField]
        private CanvasGroup fader;
        [SerializeField]
        private Image activeHighlight;

        /// <summary>
        /// Accumulates unscaled time and drives both phases of Update; it is reset by SetActive and
        /// at the start of AnimateMixtureJoin.
        /// </summary>
        private float activeTime;
        private Coroutine animationRoutine;
        /// <summary>
        /// Kept so SetActive can kill a join animation midway.
        /// </summary>
        private List<Sequence> animationTweens = new List<Sequence>();

        public Container TargetContainer
        {
            get
            {
                return targetContainer;
            }
            set
            {
                // The field is written first because SetMixtureData reads targetContainer.
                targetContainer = value;

                if (targetContainer == null)
                {
                    // A null container means loose products: a fixed header key, and neither the
                    // mixture nor the fluid row is shown.
                    containerName.text = "loose_products";
                    mixtureElement.Hide();
                    fluidElement.Hide();
                }
                else
                {
                    containerName.text = "container_" + targetContainer.id;
                    SetMixtureData();
                    fluidElement.Show();
                }

                containerIcon.sprite = PresentationUtils.GetIcon(targetContainer);
                // The icon is hidden when GetIcon yields no sprite, which also covers the
                // null-container case.
                containerIcon.gameObject.SetActive(containerIcon.sprite != null);
            }
        }

        public int PouredProductId
        {
            get
            {
                return pouredProductId;
            }
            set
            {
                pouredProductId = value;

                // The fluid row appears only when pouring into a container; for loose products,
                // amounts are shown by the per-product rows instead.
                if (TargetContainer != null)
                {
                    fluidElement.SetFluidData(pouredProductId);
                    fluidElement.Show();
                }
                else fluidElement.Hide();
            }
        }

        public bool Visible { get; set; }

        public bool Active { get; private set; }

        public Clickable Target { get; private set; }

        public void Show(Clickable target, int pouredProductId, ProductPart targetProduct = null)
        {
            // Showing again with the same poured product does nothing, not even resetting the
            // active timer. A different product clears the per-product rows before they are
            // rebuilt.
            if (Visible)
            {
                if (pouredProductId == PouredProductId)
                {
                    return;
                }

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
            foreach (GUIPouringWindowElement guiPouringWindowElement in lstElements)
            {
                guiPouringWindowElement.Hide();
            }
        }

        /// <summary>
        /// Restores full opacity and the highlight and restarts the active timer. If a join
        /// animation is running, it stops it, kills its tweens and quickly fades every row back in,
        /// since the rows may have been left half-faded. In that case the animation's SetInactive
        /// callback never runs.
        /// </summary>
        public void SetActive()
        {
            Active = true;
            PresentationUtils.SetAlpha(activeHighlight, 1f);
            fader.alpha = 1f;

            activeTime = 0f;

            if (animationRoutine != null)
            {
                Game.Coroutines.StopCoroutine(animationRoutine);
                animationRoutine = null;

                foreach (Sequence seq in animationTweens)
                {
                    seq.Kill();
                }
                animationTweens.Clear();

                mixtureElement.AnimationTween.Kill();
                mixtureElement.FadeText(1f, 0.1f);
                fluidElement.Fader.DOFade(1f, 0.1f);

                foreach (GUIPouringWindowElement element in lstElements)
                {
                    element.Fader.DOFade(1f, 0.1f);
                }
            }
        }

        /// <summary>
        /// Does not reset activeTime, so Update's fade picks up from the time already elapsed.
        /// </summary>
        public void SetInactive()
        {
            if (!Active)
                return;

            Active = false;
            PresentationUtils.SetAlpha(activeHighlight, 0f);
            fader.alpha = inactiveStateAlpha;
        }

        /// <summary>
        /// With no clickable target, the product part becomes Target and the container is cleared.
        /// Otherwise the container is whatever target is, if it is a Container. Both values are
        /// then reassigned through the properties to refresh the UI. pouredProductId is stored
        /// first because the TargetContainer setter already uses it through SetMixtureData.
        /// </summary>
        public void SetData(Clickable target, int pouredProductId, ProductPart targetProduct = null)
        {
            this.pouredProductId = pouredProductId;

            if (target == null)
            {
                Target = targetProduct;
                targetContainer = null;
            }
            else
            {
                Target = target;
                targetContainer = target as Container;
            }

            TargetContainer = targetContainer;
            PouredProductId = pouredProductId;
        }

        /// <summary>
        /// Computes the baseline and the mixture row's contents. It prefers the container's mixture
        /// entry with a positive quantity; otherwise it uses the poured product's own entry; with
        /// neither, the baseline is 0. withToggle false updates the data without changing the row's
        /// visibility.
        /// </summary>
        private void SetMixtureData(bool withToggle = true)
        {
            ProductPartStats mixtureData = targetContainer.virtualProductPartStats.FirstOrDefault(x => x.productID == Constants.Me.fluidInfos.MixtureID && x.quantity > 0);

            if (mixtureData != null)
            {
                // For spices, the baseline is that spice's takenFlavours value scaled by 0.01 and
                // rounded, e.g. 260 gives 3. Other products use the rounded mixture quantity.
                if (ProductsManager.Me.GetProductGroup(this.pouredProductId).type.Is(ProductType.Spice))
                {
                    if (mixtureData.takenFlavours.ContainsKey(this.pouredProductId))
                    {
                        KeyValuePair<int, float> taken = mixtureData.takenFlavours.FirstOrDefault(x => x.Key == this.pouredProductId);

                        startMixtureAmount = Mathf.Round(taken.Value * 0.01f);
                    }
                    else startMixtureAmount = 0f;
                }
                else startMixtureAmount = Mathf.Round(mixtureData.quantity);

                int usedFluidId = Constants.Me.fluidInfos.MixtureID;
                bool alreadySet = false;

                // A mixture holding a single flavour is shown as that flavour. If it is a product
                // type, its quantity is scaled by 0.001, so 1500 displays as 1.5; otherwise the
                // generic mixture ID is shown with the raw quantity.
                if (mixtureData.takenFlavours.Count == 1)
                {
                    usedFluidId = mixtureData.takenFlavours.ElementAt(0).Key;

                    if (ProductsManager.Me.GetProductGroup(usedFluidId).type.IsProduct())
                    {
                        mixtureElement.SetMixtureData(usedFluidId, mixtureData.quantity * 0.001f);
                        alreadySet = true;
                    }
                }

                if (!alreadySet) mixtureElement.SetMixtureData(usedFluidId, mixtureData.quantity);

                if (withToggle) mixtureElement.Show();
            }
            else
            {
                ProductPartStats targetFluidData = targetContainer.virtualProductPartStats.FirstOrDefault(x => x.productID == PouredProductId && x.quantity > 0);

                if (targetFluidData != null)
                {
                    startMixtureAmount = Mathf.Round(targetFluidData.quantity);
                    mixtureElement.SetMixtureData(targetFluidData.productID, targetFluidData.quantity);

                    if (withToggle) mixtureElement.Show();
                }
                else
                {
                    startMixtureAmount = 0;

                    if (withToggle) mixtureElement.Hide();
                }
            }
        }

        /// <summary>
        /// A null product only refreshes the fluid row. Otherwise, an active row for the same
        /// product group collects the part, so several parts of one product share a row with summed
        /// amounts. Failing that, a hidden row is reused or a new one is created.
        /// </summary>
        public void ReportProduct(ProductPart targetProduct, int pouredProductId)
        {
            if (targetProduct == null)
            {
                fluidElement.SetFluidData(pouredProductId);
                return;
            }

            GUIPouringWindowElement targetElement = null;

            targetElement = lstElements.FirstOrDefault(x => x.Active && x.TargetProducts.id == targetProduct.ID);

            if (targetElement != null)
            {
                targetElement.AddProduct(targetProduct);
                return;
            }

            targetElement = lstElements.FirstOrDefault(x => !x.Active);

            if (targetElement != null)
            {
                targetElement.Show();
            }
            else
            {
                targetElement = SetupNewElement();
            }

            targetElement.SetData(targetProduct, pouredProductId);
        }

        private GUIPouringWindowElement SetupNewElement()
        {
            // Rows are parented under contentParent and kept in the pool; this class does not
            // destroy them.
            GUIPouringWindowElement newElement = Instantiate(elementPrefab, contentParent);
            lstElements.Add(newElement);

            return newElement;
        }

        /// <summary>
        /// Folds the poured amount into the mixture row over two spans of duration. In the first
        /// span, the mixture text fades out (its name only if the poured product differs, its
        /// quantity only if anything was poured), while the fluid and product rows fade out and
        /// back in. In the second, the mixture text fades back in with the combined amount and the
        /// fluid row is hidden; then onComplete runs. With the default of 0.3 this takes about 0.6
        /// s.
        /// </summary>
        private IEnumerator AnimateMixtureJoin(float duration, Action onComplete)
        {
            activeTime = 0f;

            mixtureElement.FadeText(0f, duration, mixtureElement.PouredProducts != fluidElement.PouredProducts, fluidElement.PouredAmount > 0);

            Sequence mixtureFluidFade = DOTween.Sequence();

            mixtureFluidFade.Join(fluidElement.Fader.DOFade(0f, duration))
                .Append(fluidElement.Fader.DOFade(1f, duration));

            animationTweens.Add(mixtureFluidFade);

            foreach (GUIPouringWindowElement element in lstElements)
            {
                Sequence fade = DOTween.Sequence();

                fade.Join(element.Fader.DOFade(0f, duration))
                    .Append(element.Fader.DOFade(1f, duration));

                animationTweens.Add(fade);
            }

            yield return new WaitForSeconds(duration);

            mixtureElement.FadeText(1f, duration);

            // Makes the merged total the new baseline, so if pouring resumes the fluid row counts
            // up from zero again.
            startMixtureAmount = (mixtureElement.PouredAmount + fluidElement.PouredAmount);
            SetMixtureData(false);
            fluidElement.Hide();

            yield return new WaitForSeconds(duration);

            onComplete?.Invoke();

            animationRoutine = null;
            animationTweens.Clear();
        }

        private void Update()
        {
            // Unscaled time keeps the timers running while the time scale is 0.
            activeTime += Time.unscaledDeltaTime;

            if (Active)
            {
                if (TargetContainer != null)
                {
                    ProductPartStats mixtureData = targetContainer.virtualProductPartStats.FirstOrDefault(x => x.productID == Constants.Me.fluidInfos.MixtureID && x.quantity > 0);

                    if (mixtureData != null)
                    {
                        // True once the mixture fills the container's maximum fluid volume.
                        bool cantFillAnyMore = mixtureData.quantity >= TargetContainer.FluidsMaxVolume;

                        if (fluidElement.PouredProducts.type.Is(ProductType.Spice))
                        {
                            if (mixtureData.takenFlavours.ContainsKey(fluidElement.PouredProducts.id))
                            {
                                KeyValuePair<int, float> taken = mixtureData.takenFlavours.FirstOrDefault(x => x.Key == fluidElement.PouredProducts.id);

                                // Spice amounts use the same 0.01 scaling as the baseline: with a
                                // baseline of 3 and a current value of 410, the row shows 4.1 - 3
                                // = 1.1.
                                fluidElement.UpdateFluidElement((taken.Value * 0.01f) - startMixtureAmount);
                            }
                            else
                            {
                                fluidElement.UpdateFluidElement(0f);
                            }
                        }
                        else
                        {
                            fluidElement.UpdateFluidElement(mixtureData.quantity - startMixtureAmount);

                            // A full container holding more than one flavour is relabelled as the
                            // generic mixture, keeping the amount currently displayed.
                            if (cantFillAnyMore && mixtureData.takenFlavours.Count > 1)
                            {
                                if (mixtureElement.gameObject.activeSelf)
                                {
                                    mixtureElement.SetMixtureData(Constants.Me.fluidInfos.MixtureID, mixtureElement.PouredAmount);
                                }
                            }
                        }
                    }
                    else
                    {
                        ProductPartStats targetFluidData = targetContainer.virtualProductPartStats.FirstOrDefault(x => x.productID == fluidElement.PouredProducts.id && x.quantity > 0);

                        // A negative difference, for example when the container has drained below
                        // the baseline, is clamped to 0 by UpdateFluidElement.
                        if (targetFluidData != null) fluidElement.UpdateFluidElement(targetFluidData.quantity - startMixtureAmount);
                        else fluidElement.UpdateFluidElement(0f);
                    }
                }

                foreach (GUIPouringWindowElement element in lstElements)
                {
                    element.UpdateProductElement();
                }

                if (activeTime >= activeStateDuration)
                {
                    // The routine guard ensures the join runs only once per active period; without
                    // a visible mixture row there is nothing to join, so the window goes inactive
                    // directly.
                    if (animationRoutine == null)
                    {
                        if (mixtureElement.Active)
                        {
                            animationRoutine = Game.Coroutines.StartCoroutine(AnimateMixtureJoin(mixtureJoinDuration, SetInactive));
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
                // With defaults, going inactive at activeTime 1 gives alpha 0.805, at 2.5 it is
                // about 0.40, and at 4 the window hides. After a join, activeTime is near 0.6, so
                // t is negative; Mathf.Lerp clamps it, holding 0.805 until activeTime reaches 1.
                float t = (activeTime - activeStateDuration) / fadeDuration;
                fader.alpha = Mathf.Lerp(inactiveStateAlpha, 0f, t);

                if (activeTime >= activeStateDuration + fadeDuration)
                {
                    Hide();
                }
            }
        }
    }
}
