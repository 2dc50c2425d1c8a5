/*
 * Switches between the flour and tempura models of a SushiProductTempura. It refreshes on the
 * flour and tempura events, and once in Start to show the state present at spawn.
 */
using UnityEngine;

namespace Sushi
{
    public class SushiProductTempuraVisuals : MonoBehaviour
    {
        [SerializeField] private SushiProductTempura owner;
        [SerializeField] private GameObject inFlourPresentation;
        [SerializeField] private GameObject inTempuraPresentation;

        protected void Awake()
        {
            owner.FlourChanged += UpdatePresentation;
            owner.TempuraChanged += UpdatePresentation;
        }

        protected void Start()
        {
            UpdatePresentation();
        }

        protected void OnDestroy()
        {
            owner.FlourChanged -= UpdatePresentation;
            owner.TempuraChanged -= UpdatePresentation;
        }

        private void UpdatePresentation()
        {
            // The flour model is shown only until tempura is applied; after that only the tempura
            // model is active.
            inFlourPresentation.SetActive(owner.HasFlour && !owner.HasTempura);
            inTempuraPresentation.SetActive(owner.HasTempura);
        }
    }
}
