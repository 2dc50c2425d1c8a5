/*
 * Drives a quick cutting minigame: the product is turned to a fixed cutting pose and the knife is
 * stepped along its cut lines, dropping once per cut. Each step's knife position and rotation is
 * computed once in the constructor from the product's and knife's transforms at that moment. Begin
 * tweens the knife and product into the first step, and each ProcessCutInput then plays one cut
 * and moves the knife on. IsBusy guards both calls, and currentStepIndex counts the cuts made.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class SushiFastCutMinigame
    {
        readonly KnifeBetter knife;
        readonly float moveTime;
        readonly float knifeOffsetAboveBoard;
        readonly List<MinigameStep> minigameSteps = new List<MinigameStep>();

        int currentStepIndex;

        public event System.Action CutFinished;
        
        public SushiKnifeCuttableProductPart Product { get; }
        public bool IsBusy { get; private set; }
        public bool Finished => !IsBusy && ExecutedAllCuts;
        /// <summary>
        /// currentStepIndex is raised when a cut starts, so this becomes true during the last cut's
        /// animation; Finished also waits for IsBusy to clear.
        /// </summary>
        public bool ExecutedAllCuts => currentStepIndex >= minigameSteps.Count;
        /// <summary>
        /// Total over all cut lines; for example, lines with 2 and 3 cuts give 5 steps.
        /// </summary>
        public int RequiredCutCount => minigameSteps.Count;
        public int PerformedCutCount => currentStepIndex;

        public SushiFastCutMinigame(KnifeBetter knife, SushiKnifeCuttableProductPart product, float moveTime, float knifeOffsetAboveBoard)
        {
            Product = product;
            this.knife = knife;
            this.moveTime = moveTime;
            this.knifeOffsetAboveBoard = knifeOffsetAboveBoard;

            PopulateMinigameSteps();
        }

        void PopulateMinigameSteps()
        {
            var productRotationForCut = GetProductRotationForCut();
            
            for (int i = 0; i < Product.CutLineDataCollection.Count; i++)
            {
                var cutCount = Product.CutLineDataCollection[i].CutCount;
                // Cuts are spread evenly and never at the ends: CutCount 3 gives lengthPart 0.25
                // and progress 0.25, 0.5 and 0.75, while CutCount 0 adds no steps.
                var lengthPart = 1f / (cutCount + 1);
            
                for (int j = 0; j < cutCount; j++)
                {
                    var partProgress = (j + 1) * lengthPart;
                    minigameSteps.Add(GetKnifeSetupForProgress(productRotationForCut, i, partProgress));
                }
            }
        }

        MinigameStep GetKnifeSetupForProgress(Quaternion productRotationForCut, int cutLineIndex, float progress)
        {
            var knifeRotation = CalculateKnifeRotation(productRotationForCut, cutLineIndex);
            var knifePosition = CalculateKnifePosition(productRotationForCut, knifeRotation, cutLineIndex, progress);

            return new MinigameStep()
            {
                productRotation = productRotationForCut,
                knifeWorldPosition = knifePosition,
                knifeWorldRotation = knifeRotation,
            };
        }

        Quaternion CalculateKnifeRotation(Quaternion productRotationForCut, int cutLineIndex)
        {
            var productTransform = Product.transform;
            // Uses the product's current position and scale but the cutting rotation, so the line
            // is taken as it will lie after Begin turns the product.
            var productLocalToWorldMatrix = Matrix4x4.TRS(productTransform.position, productRotationForCut, productTransform.lossyScale);

            var cutLineData = Product.CutLineDataCollection[cutLineIndex];
            var cutBeginLocalPoint = Product.transform.InverseTransformPoint(cutLineData.CutBeginPoint.position);
            var cutEndLocalPoint = Product.transform.InverseTransformPoint(cutLineData.CutEndPoint.position);
            var cutVectorInProductSpace = (cutEndLocalPoint - cutBeginLocalPoint).normalized;
            var cutVectorInWorldSpace = productLocalToWorldMatrix.MultiplyVector(cutVectorInProductSpace);
            
            // Crossing the cut direction with world up gives a horizontal vector across the cut
            // line, which becomes the knife's forward.
            var directionForKnife = Vector3.Cross(cutVectorInWorldSpace, Vector3.up);
            var knifeRotation = knife.transform.rotation;
            var candidateRotation0 = Quaternion.LookRotation(directionForKnife, Vector3.up);
            var candidateRotation1 = candidateRotation0 * Quaternion.Euler(0, 180, 0);
            
            // Of the two facings 180 degrees apart, the one closer to the knife's rotation at
            // construction time is kept, so the knife turns as little as possible.
            if (Quaternion.Angle(candidateRotation0, knifeRotation) < Quaternion.Angle(candidateRotation1, knifeRotation))
                return candidateRotation0;
            
            return candidateRotation1;
        }

        Vector3 CalculateKnifePosition(Quaternion productRotationForCut, Quaternion knifeRotation, int cutLineIndex, float progress)
        {
            var cutPointInSpace = GetWorldSpaceCutPointForSetup(productRotationForCut, cutLineIndex, progress);
            var knifePosition = knife.transform.position;
            var knifeScale = knife.transform.lossyScale;
            var knifeLocalToWorldMatrix = Matrix4x4.TRS(knifePosition, knifeRotation, knifeScale);
            
            // The aim point sits knifeOffsetAboveBoard above the cut line, so the blade hovers
            // there before the drop.
            var targetCutPoint = cutPointInSpace + Vector3.up * knifeOffsetAboveBoard;
            // The slicer centre is placed using the target rotation but the current position; the
            // gap to the aim point then shifts the whole knife so that this centre lands on it.
            var knifeCenterInSpace = knifeLocalToWorldMatrix.MultiplyPoint(knife.SlicerCenterInSelfSpace);
            var offsetVector = targetCutPoint - knifeCenterInSpace;
            var targetKnifePosition = knifePosition + offsetVector;
            return targetKnifePosition;
        }

        Vector3 GetWorldSpaceCutPointForSetup(Quaternion productRotationForCut, int cutLineIndex, float progress)
        {
            var productTransform = Product.transform;
            var productLocalToWorldMatrix = Matrix4x4.TRS(productTransform.position, productRotationForCut, productTransform.lossyScale);
            
            var cutLineData = Product.CutLineDataCollection[cutLineIndex];
            var cutBeginLocalPoint = Product.transform.InverseTransformPoint(cutLineData.CutBeginPoint.position);
            var cutEndLocalPoint = Product.transform.InverseTransformPoint(cutLineData.CutEndPoint.position);
            
            var cutBeginPointInSpace = productLocalToWorldMatrix.MultiplyPoint(cutBeginLocalPoint);
            var cutEndPointInSpace = productLocalToWorldMatrix.MultiplyPoint(cutEndLocalPoint);
            var cutPointInSpace = Vector3.Lerp(cutBeginPointInSpace, cutEndPointInSpace, progress);
            return cutPointInSpace;
        }

        Quaternion GetProductRotationForCut()
        {
            // Flattening forward onto the horizontal keeps the product's heading but drops any
            // tilt, and FastCuttingUpAxis sets which way is up.
            var productForward = this.Product.transform.forward.With(y: 0f);
            var productUpVector = Product.FastCuttingUpAxis;
            return Quaternion.LookRotation(productForward, productUpVector);
        }

        struct MinigameStep
        {
            public Quaternion productRotation;
            public Vector3 knifeWorldPosition;
            public Quaternion knifeWorldRotation;
        }

        public void Begin(System.Action finishedCallback)
        {
            Utils.Assert(!IsBusy);
            // At least one step is needed, so a product whose cut lines all have CutCount 0 fails
            // here.
            Utils.Assert(minigameSteps.Count > 0);
            
            var setupStep = minigameSteps[currentStepIndex];
            IsBusy = true;
            
            // Joined tweens run together, so the knife and the product both reach the first step
            // within one moveTime.
            var sequence = DOTween.Sequence();
            sequence.Join(knife.transform.DOMove(setupStep.knifeWorldPosition, moveTime));
            sequence.Join(knife.transform.DORotate(setupStep.knifeWorldRotation.eulerAngles, moveTime));
            sequence.Join(Product.transform.DORotate(setupStep.productRotation.eulerAngles, moveTime));
            sequence.OnComplete(() =>
            {
                IsBusy = false;
                finishedCallback?.Invoke();
            });
        }

        public void ProcessCutInput(System.Action cutMiddleCallback, System.Action cutFinishedCallback)
        {
            Utils.Assert(!IsBusy);

            // The drop equals the knife's height above the product's pivot: a knife at y 1.2 over
            // a product at 1.0 moves down 0.2 and back up.
            var knifeHeight = knife.transform.position.y - Product.transform.position.y;
            var targetPosition = Vector3.down * knifeHeight;
           
            IsBusy = true;
            // Advanced before the tween, so the next step is read below and ExecutedAllCuts
            // already counts this cut.
            currentStepIndex++;
            
            var sequence = DOTween.Sequence();
            sequence.Append(knife.transform.DOMove(knife.transform.position + targetPosition, moveTime));
            // Runs at the bottom of the drop, between the down and up moves.
            sequence.AppendCallback(() => cutMiddleCallback?.Invoke());
            // The return target is the position read now, before the drop starts.
            sequence.Append(knife.transform.DOMove(knife.transform.position, moveTime));

            if (currentStepIndex < minigameSteps.Count)
            {
               var setupStep = minigameSteps[currentStepIndex];
               // Joined to the return move, so the rise and the move to the next step start
               // together; after the last cut only the rise plays.
               sequence.Join(knife.transform.DOMove(setupStep.knifeWorldPosition, moveTime));
               sequence.Join(knife.transform.DORotate(setupStep.knifeWorldRotation.eulerAngles, moveTime));
            }
            
            sequence.OnComplete(() =>
            {
                IsBusy = false;
                CutFinished?.Invoke();
                cutFinishedCallback?.Invoke();
            });
        }
    }
}
