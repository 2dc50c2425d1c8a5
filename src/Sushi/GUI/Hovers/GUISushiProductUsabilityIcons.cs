/*
 * Shows which dish types a product can be used in, with one icon per type, based on usability
 * flags looked up by product id. Each handler toggles its own icon and reports whether it showed
 * it. The whole icon row is hidden when no icon is shown. The tempura icon also depends on the
 * specific part when one is passed.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Sushi.GUI.Hovers
{
    public class GUISushiProductUsabilityIcons : MonoBehaviour
    {
        [SerializeField]
        private Image usableInMakiIcon;
        [SerializeField]
        private Image usableInNigiriIcon;
        [SerializeField]
        private Image usableInSashimiIcon;
        [SerializeField]
        private Image usableInTempuraIcon;

        public void Refresh(int productId, ProductPart part = null)
        {
            ProductUsability usability = SushiProductUsabilityHelper.GetUsabilityFlags(productId);
            bool wasAnythingShown = false;

            // The non-short-circuit |= makes every handler run so that each icon is refreshed.
            // With || the later icons would keep their previous state once one handler returned
            // true.
            wasAnythingShown |= HandleTempura(usability, part);
            wasAnythingShown |= HandleNigiri(usability);
            wasAnythingShown |= HandleMaki(usability);
            wasAnythingShown |= HandleSashimi(usability);

            this.gameObject.SetActive(wasAnythingShown);
        }

        /// <summary>
        /// The tempura icon shows for tempura-capable products unless the given part carries a
        /// SushiProductTempura that already HasTempura. Without a part, the flag alone decides.
        /// Example: the flag is set and the part is already battered, so the icon is hidden and
        /// false is returned.
        /// </summary>
        private bool HandleTempura(ProductUsability usability, ProductPart part)
        {
            bool hasTempuraFlag = usability.HasFlag(ProductUsability.Tempura);
            bool hasBeenTempura = false;
            if (hasTempuraFlag && part != null)
            {
                SushiProductTempura tempura = part.GetComponent<SushiProductTempura>();
                if (tempura != null && tempura.HasTempura)
                {
                    hasBeenTempura = true;
                }
            }

            bool showTempuraIcon = hasTempuraFlag && !hasBeenTempura;
            usableInTempuraIcon.gameObject.SetActive(showTempuraIcon);
            return showTempuraIcon;
        }

        private bool HandleNigiri(ProductUsability usability)
        {
            bool showNigiriIcon = usability.HasFlag(ProductUsability.Nigiri);
            usableInNigiriIcon.gameObject.SetActive(showNigiriIcon);
            return showNigiriIcon;
        }

        private bool HandleMaki(ProductUsability usability)
        {
            bool showMakiIcon = usability.HasFlag(ProductUsability.Maki);
            usableInMakiIcon.gameObject.SetActive(showMakiIcon);
            return showMakiIcon;
        }

        private bool HandleSashimi(ProductUsability usability)
        {
            bool showSashimiIcon = usability.HasFlag(ProductUsability.Sashimi);
            usableInSashimiIcon.gameObject.SetActive(showSashimiIcon);
            return showSashimiIcon;
        }
    }
}
