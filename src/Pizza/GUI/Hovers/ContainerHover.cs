/*
 * Fills a pooled tooltip for a container. Show frees every pooled row, writes the header, then
 * groups the parts from MovablesRecursive by product id together with the container's virtual
 * quantities and takes one row per id. Rows are never destroyed: ClearWindow only marks them free,
 * and FreeRow reuses a free one before instantiating a new child of contentTransform. Update
 * scrolls the list while the scrollbar is active and hides the tooltip once the container becomes
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using LanleTix;
using UnityEngine;
using UnityEngine.UI;

namespace Pizza.GUI.Hovers
{
    /// <summary>
    /// Tooltip for a container in the pizza mode: the container name and one row per product in
    /// it, with the summed mass of its parts and virtual quantities.
    /// </summary>
    public class ContainerHover : GUIObjectHover
    {
        [SerializeField] private AutoLocalizedTextMeshProUGUI headerText;
        [SerializeField] private Image headerIcon;
        [SerializeField] private GUIHoverWindowElement productPrefab;
        [SerializeField] private RectTransform contentTransform;
        [SerializeField] private Scrollbar scrollbar;
        [SerializeField] private float scrollSpeed = 10f;
        [SerializeField] protected Image headerShadow;
        [SerializeField] protected Image contentBackground;

        /// <summary>
        /// Every row ever instantiated; IsFree tells which are unused in the current display.
        /// </summary>
        private List<GUIHoverWindowElement> spawnedProducts = new List<GUIHoverWindowElement>();

        protected Container HoveredContainer { get; private set; }

        private GUIHoverWindowElement FreeRow
        {
            get
            {
                // Reuses the first free row in spawn order; only when none is free is a new one
                // created and added to the pool.
                GUIHoverWindowElement row = spawnedProducts.Find(x => x.IsFree);
                if (row != null)
                    return row;

                row = Instantiate(productPrefab, contentTransform);
                spawnedProducts.Add(row);
                return row;
            }
        }

        /// <summary>
        /// Rows in use for the current display, built as a new list on each read.
        /// </summary>
        private List<GUIHoverWindowElement> VisibleProducts => spawnedProducts.Where(x => !x.IsFree).ToList();

        protected override void Update()
        {
            base.Update();

            if (scrollbar != null && scrollbar.isActiveAndEnabled)
                FakeCanvasPointer.ControlVerticalScroll(scrollbar, scrollSpeed, false, true);

            // Checked every frame, so the tooltip closes on the frame after the container becomes
            // null.
            if (HoveredContainer == null)
            {
                Hide();
            }
        }

        public void Show(Container container)
        {
            gameObject.SetActive(true);
            HoveredContainer = container;
            // Rows must be freed before filling, or the previous container's rows would stay taken
            // and the new products would need additional rows.
            ClearWindow();
            UpdateContainerInfo(container);
            PrepareProductsToShow(container);
            // With product rows the content background is shown and the header shadow hidden; with
            // none it is the other way round.
            if (contentBackground != null)
                contentBackground.gameObject.SetActive(VisibleProducts.Count > 0);
            if (headerShadow != null)
                headerShadow.gameObject.SetActive(VisibleProducts.Count == 0);
        }

        public override void Hide()
        {
            if (IsShown)
            {
                base.Hide();
                ClearWindow();
            }
            // Cleared even when the window is not shown.
            HoveredContainer = null;
        }

        protected virtual void UpdateContainerInfo(Container container)
        {
            // The header is a localization key built from the container id, e.g. "container_12".
            headerText.text = "container_" + container.id;

            PresentationUtils.GetIcon(container, out Sprite icon, out Sprite _);
            headerIcon.sprite = icon;
        }

        private void ClearWindow()
        {
            foreach (var row in spawnedProducts)
            {
                row.IsFree = true;
            }
        }

        private void PrepareProductsToShow(Container container)
        {
            // Parts of one product share a row; virtual quantities add to the row of their id.
            var masses = new Dictionary<int, float>();
            var parts = new Dictionary<int, List<ProductPart>>();
            foreach (ProductPart part in container.MovablesRecursive.OfType<ProductPart>())
            {
                int id = part.stats.productID;
                if (!masses.ContainsKey(id))
                {
                    // Both dictionaries get the key together, so every id in parts is also in
                    // masses; ids that come only from virtual stats are in masses alone.
                    masses[id] = 0f;
                    parts[id] = new List<ProductPart>();
                }
                masses[id] += part.GetMass();
                parts[id].Add(part);
            }

            foreach (var virtualStats in container.virtualProductPartStats)
            {
                if (!masses.ContainsKey(virtualStats.productID))
                    masses[virtualStats.productID] = 0f;
                // Virtual quantities add to the same total as part masses; parts of 120 and 80
                // plus a virtual 50 for one id give a row count of 250.
                masses[virtualStats.productID] += virtualStats.quantity;
            }

            foreach (var pair in masses)
            {
                GUIHoverWindowElement row = FreeRow;
                row.IsFree = false;
                row.Count = pair.Value;
                // Ids that come only from virtual quantities get null ProductParts.
                row.ProductParts = parts.TryGetValue(pair.Key, out var list) ? list : null;
                row.Fill(TemporalSingleton<ProductsManager>.Me.GetProductGroup(pair.Key));
            }
        }
    }
}
