/*
 * Outlines containers whose ID is listed and which hold a skewer carrying the given products.
 * Apply checks all active containers once. While the component is enabled, each container bought
 * through the box-of-stuff GUI or a stack is also checked, so containers that arrive later get the
 * same outline.
 */
using CS.CookingSchool;
using CS.GUI;
using System.Linq;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSShelterHighlightContainerWithSkewer : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField]
        private bool onOff;
        [SerializeField]
        private bool atFinale;
        public bool AtFinale => atFinale;

        [SerializeField]
        private int[] containersIDs;
        [SerializeField]
        private CSShelterExtensions.ProductWithQuantity[] productsOnSkewer;

        /// <summary>
        /// These subscriptions are paired with the removals in OnDisable, so the static events stop
        /// calling this component once it is disabled.
        /// </summary>
        private void OnEnable()
        {
            GUIBoxOfStuff.OnBuy += UpdateOutlineOnContainers;
            Stack.OnBuy += UpdateOutlineOnContainers;
        }

        /// <summary>
        /// Bought items that are not containers are ignored.
        /// </summary>
        private void UpdateOutlineOnContainers(Clickable boughtItem)
        {
            if (boughtItem is Container cont)
            {
                OutlineContainer(cont);
            }
        }

        private void OnDisable()
        {
            GUIBoxOfStuff.OnBuy -= UpdateOutlineOnContainers;
            Stack.OnBuy -= UpdateOutlineOnContainers;
        }

        public void Apply()
        {
            FindObjectsOfType<Container>().ToList().ForEach(OutlineContainer);
        }

        private void OutlineContainer(Container container)
        {
            // The ID is checked first, so skewer contents are inspected only for listed
            // containers.
            if (!containersIDs.Contains(container.id)) return;

            if (container.ContainerHasSkewerWithProducts(productsOnSkewer))
            {
                container.ShowTutorialOutline(onOff);
            }
        }
    }
}
