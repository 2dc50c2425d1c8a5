/*
 * Asset holding an input sequence with its timing margin, direction angle tolerance and allowed
 * fail count. Sequence returns the serialized list itself, so changes made through it alter the
 * asset's data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Sushi.Minigames
{
    [CreateAssetMenu(fileName = "InputSequenceMinigameConfig", menuName = "Sushi/Input Sequence Minigame Config")]
    public class InputSequenceMinigameConfig : ScriptableObject
    {
        [SerializeField] private List<InputSequenceElement> sequence;
        [SerializeField] private float inputActivationTimeMargin;
        [SerializeField] private float directionInputAngleAccuracy;
        [SerializeField] private int allowedFailCount;

        public List<InputSequenceElement> Sequence => sequence;
        public float InputActivationTimeMargin => inputActivationTimeMargin;
        public float DirectionInputAngleAccuracy => directionInputAngleAccuracy;
        public int AllowedFailCount => allowedFailCount;
    }
}
