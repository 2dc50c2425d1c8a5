/*
 * Cooking-school setup or finale element holding a list of target images and an on/off flag;
 * AtFinale reports which phase it belongs to.
 */
namespace CS.CookingSchool
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class CSTSHighlightUIObject : MonoBehaviour, ICookSchoolTaskSetupOrFinaleElement
    {
        [SerializeField] bool onOff = true;
        [SerializeField] bool atFinale;
        public bool AtFinale => atFinale;
        [SerializeField] List<Image> targets;
        public void Apply()
        {
        }
    }
}
