/*
 * Task finish condition that passes once the kitchen decoration module of the configured type
 * shows the configured decoration ID.
 */
using System.Linq;
using CS.GUI;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace CS.CookingSchool
{
    public class CSTFCAppliedDecoration : MonoBehaviour, ICookSchoolTaskFinishCondition
    {
        public KitchenDecoration.DecorationType decorationModuleType;
        public int decorationToApplyID;

        private KitchenDecoration targetDecorationModule;
        
        
        void Start()
        {
            // The module is looked up once here, so every later Check compares against this same
            // module.
            this.targetDecorationModule = KitchenSceneSetter.Me.KitchenDecoration.FirstOrDefault(x => x.type == this.decorationModuleType);
        }

        public bool Check()
        {
            return this.targetDecorationModule.CurrentID == this.decorationToApplyID;
        }
    }
}
