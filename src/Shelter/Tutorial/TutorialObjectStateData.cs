/*
 * Inspector-serialized setting that links a Behaviour component to two flags: whether it is active
 * during the tutorial and whether it is activated afterwards. All three are exposed read-only.
 */
using System;
using UnityEngine;

namespace Shelter.Tutorial
{
    [Serializable]
    public class TutorialObjectStateData
    {
        [SerializeField] private Behaviour behaviourComponent;
        [SerializeField] private bool activeWithTutorial;
        [SerializeField] private bool activateAfterTutorial;

        public Behaviour AttachedBehaviourComponent => behaviourComponent;
        public bool ActiveWithTutorial => activeWithTutorial;
        public bool ActivateAfterTutorial => activateAfterTutorial;
    }
}
