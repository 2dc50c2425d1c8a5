/*
 * Holds three stage-transition ratios for the pizza, each limited to 0–200 in the inspector. Range
 * only constrains the inspector slider. Values set in serialized data are not clamped by this
 * class.
 */
using System;
using UnityEngine;

namespace Pizza {
    [Serializable]
    public class PizzaConstants
    {
        /// <summary>
        /// The ratios are named for each adjacent pair of the four stages: one→two, two→three and
        /// three→four.
        /// </summary>
        [Range(0, 200)] [SerializeField] private float stageOneTwoTransitionRatio;
        [Range(0, 200)] [SerializeField] private float stageTwoThreeTransitionRatio;
        [Range(0, 200)] [SerializeField] private float stageThreeFourTransitionRatio;

        public float StageOneTwoTransitionRatio
        {
            get { return stageOneTwoTransitionRatio; }
        }

        public float StageTwoThreeTransitionRatio
        {
            get { return stageTwoThreeTransitionRatio; }
        }

        public float StageThreeFourTransitionRatio
        {
            get { return stageThreeFourTransitionRatio; }
        }
    }
}
