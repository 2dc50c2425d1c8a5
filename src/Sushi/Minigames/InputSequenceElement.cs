/*
 * One step of an input sequence: which input to give and the time on the minigame's clock when it
 * is expected.
 */
using System;
using UnityEngine;

namespace Sushi.Minigames
{
    [Serializable]
    public class InputSequenceElement
    {
        [SerializeField] private InputSequenceInputData inputData;
        [SerializeField] private float activationTime;

        public InputSequenceInputData InputData => inputData;
        public float ActivationTime => activationTime;
    }
}
