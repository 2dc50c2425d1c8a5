/*
 * A setup step that closes whichever context the context strategy controller currently has open.
 */
using UnityEngine;

namespace CS.CookingSchool
{
    public class CSTSExitContext : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public void Apply()
        {
            ContextStrategyController.Me.CloseCurrentContext();
        }
    }
}
