/*
 * Draws a highlighted path line from this object's position toward the player when applied. Apply
 * creates the line through PathController on first use and reuses it after that. OnDisable
 * destroys the line and clears the reference, so the next Apply builds a fresh one.
 */
using CS.CookingSchool;
using UnityEngine;

namespace Shelter.Tutorial
{
    public class CSTSGoTo : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        #region Variables

        protected HighlightedPath highlightedPath;

        #endregion

        #region Execute

        public void Apply()
        {
            if (highlightedPath == null)
                highlightedPath = LanleTix.TemporalSingleton<PathController>.Me.Create<HighlightedPathLine>(null);

            highlightedPath.Show();
            highlightedPath.transform.position = transform.position;
            highlightedPath.Target = Player.Me.transform;
        }

        private void OnDisable()
        {
            if (highlightedPath != null)
            {
                Destroy(highlightedPath.gameObject);
                highlightedPath = null;
            }
        }

        #endregion
    }
}
