/*
 * Runs a timed input sequence: elements are sorted by activation time and handled strictly one at
 * a time, and the current index is the count of successes plus failures. Each Update advances the
 * clock and fails the current element once its window has passed. Otherwise it polls the element's
 * recognizer, counting input within ±margin of the activation time as success and any other
 * recognized input as failure. Each outcome raises the matching event. Start must be called once
 * before Update has any effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sushi.Minigames
{
    public class InputSequenceMinigame
    {
        public event Action<InputSequenceElement> SequenceElementSuccess;
        public event Action<InputSequenceElement> SequenceElementFail;
        
        public IReadOnlyList<InputSequenceElement> Sequence { get; }
        public float InputActivationTimeMargin { get; }
        public float CurrentTime { get; private set; }
        public bool IsRunning { get; private set; }
        public int SucceedElementCount { get; private set; }
        public int FailedElementCount { get; private set; }
        public int CurrentElementIndex => SucceedElementCount + FailedElementCount;

        private readonly InputSequenceInputRecognizer inputSequenceInputRecognizer;

        private readonly HashSet<InputSequenceElement> processedElements = new HashSet<InputSequenceElement>();
        
        public InputSequenceMinigame(IReadOnlyList<InputSequenceElement> sequence, float inputActivationTimeMargin, float directionAngleAccuracy)
        {
            // Stores a sorted copy; OrderBy is stable, so equal activation times keep their
            // configured order.
            Sequence = sequence.OrderBy(x => x.ActivationTime).ToArray();
            InputActivationTimeMargin = inputActivationTimeMargin;
            CurrentTime = 0f;
            inputSequenceInputRecognizer = new InputSequenceInputRecognizer(directionAngleAccuracy);
        }

        public void Start()
        {
            if (IsRunning)
            {
                throw new InvalidOperationException("Can't call Start twice.");
            }

            IsRunning = true;
            CurrentTime = 0f;
        }

        public bool IsComplete()
        {
            return CurrentElementIndex >= Sequence.Count;
        }

        public bool IsProcessed(InputSequenceElement element)
        {
            return processedElements.Contains(element);
        }

        public void Update(float deltaTime)
        {
            // Does nothing before Start, or once every element has been processed.
            if (!IsRunning || (CurrentElementIndex >= Sequence.Count))
            {
                return;
            }

            CurrentTime += deltaTime;
            var element = Sequence[CurrentElementIndex];
            // Example with margin 0.2 and activation 1.0: input at 0.9 succeeds, input at 0.7
            // fails as too early, and with no input the element fails once CurrentTime passes 1.2.
            if (Expired(element.ActivationTime))
            {
                ProcessElementFailed(element);
                return;
            }
            
            // Only the current element is polled, so input meant for a later element is judged
            // against this one.
            if (inputSequenceInputRecognizer.TryRecognizeInput(element))
            {
                if (IsInCorrectTimeFrame(element.ActivationTime))
                {
                    ProcessElementSuccess(element);
                }
                else
                {
                    ProcessElementFailed(element);
                }
            }
        }

        private void ProcessElementSuccess(InputSequenceElement element)
        {
            // The set stops the same element instance from being counted twice.
            if (processedElements.Add(element))
            {
                SucceedElementCount++;
                SequenceElementSuccess?.Invoke(element);
            }
        }

        private void ProcessElementFailed(InputSequenceElement element)
        {
            if (processedElements.Add(element))
            {
                FailedElementCount++;
                SequenceElementFail?.Invoke(element);
            }
        }

        private bool IsInCorrectTimeFrame(float activationTime)
        {
            var minTime = CurrentTime - InputActivationTimeMargin;
            var maxTime = CurrentTime + InputActivationTimeMargin;
            return (activationTime >= minTime) && (activationTime <= maxTime);
        }

        private bool Expired(float activationTime)
        {
            var minTime = CurrentTime - InputActivationTimeMargin;
            return activationTime < minTime;
        }
    }
}
