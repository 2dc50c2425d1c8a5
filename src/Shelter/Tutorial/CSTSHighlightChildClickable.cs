/*
 * Shows or hides the tutorial outline on every Clickable beneath this object, using a custom
 * outline ID. The clickables are collected once in Awake, so Apply only affects children that were
 * present then.
 */
using CS.CookingSchool;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSHighlightChildClickable : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        #region Variables and properties

        [SerializeField]
        private bool show = true;
        [SerializeField]
        public int customOutlineId = 3;
        [SerializeField]
        private bool atFinale;

        public bool AtFinale => atFinale;

        Clickable[] clickables = null;

        #endregion

        #region Init

        private void Awake()
        {
            clickables = GetComponentsInChildren<Clickable>();
        }

        #endregion

        #region Execute

        public void Apply()
        {
            foreach (var clickable in clickables)
            {
                // Swaps in customOutlineId only for the ShowTutorialOutline call and then restores
                // the preset, so the clickable's own ID is unchanged afterwards.
                int presetID = clickable.OutlineID;
                clickable.OutlineID = customOutlineId;
                clickable.ShowTutorialOutline(show);
                clickable.OutlineID = presetID;

            }        
        }

        #endregion
    }
}
