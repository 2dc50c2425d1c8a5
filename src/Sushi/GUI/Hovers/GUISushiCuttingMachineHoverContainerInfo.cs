/*
 * Lists a container's contents in pooled rows under frameContent. Each setup frees and deactivates
 * every row, fills one row per item from SushiContainerHoverHelpers.GetRowDatas, and shows the
 * empty label when there are no items.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Sushi.GUI.Hovers {
    public class GUISushiCuttingMachineHoverContainerInfo : MonoBehaviour {

        [SerializeField]
        GUISushiContainerHoverListElement listElementPrefab;
        [SerializeField]
        Transform frameContent;
        [SerializeField]
        GameObject emptyLabel;

        readonly List<GUISushiContainerHoverListElement> listElements = new List<GUISushiContainerHoverListElement>();

        public void SetupForContainer(Container container) {
            ClearPreviousSetup();

            // Passes true for the same flag that GUISushiContainerHover passes as ShowStacked.
            List<SushiContainerHoverRowData> rowDatas = SushiContainerHoverHelpers.GetRowDatas(container, true);
            foreach (SushiContainerHoverRowData containedProduct in rowDatas) {
                GUISushiContainerHoverListElement emptyListElement = GetFreeListElement();

                emptyListElement.Fill(containedProduct);
            }

            emptyLabel.SetActive(rowDatas.Count == 0);
        }

        GUISushiContainerHoverListElement GetFreeListElement() {
            GUISushiContainerHoverListElement freeOne = listElements.Find(x => x.IsFree);

            // A new row is created only when none is free, and it is marked free so that Fill's
            // assert passes.
            if (freeOne == null) {
                freeOne = Instantiate(listElementPrefab, frameContent);
                freeOne.IsFree = true;

                listElements.Add(freeOne);
            }

            return freeOne;
        }

        void ClearPreviousSetup() {

            foreach (GUISushiContainerHoverListElement listElement in listElements) {
                listElement.IsFree = true;
                // Freed rows are also deactivated here.
                listElement.gameObject.SetActive(false);
            }
        }
    }
}
