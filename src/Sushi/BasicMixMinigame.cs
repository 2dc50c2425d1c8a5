/*
 * Runs a stirring minigame in which a spoon stays on the rim of a circle around a center
 * transform. Each Update turns 2D input into a camera-relative ground direction, swings the
 * spoon's angle around the center toward it, snaps it to the rim, eases its rotation, adds a
 * vertical sine bob and marks the angular segment it is in as processed. Segments are built once
 * in the constructor, and IsCompleted compares the processed fraction with the configured
 * threshold. DrawGizmos draws each segment green or red in the circle's local space.
 */
using System.Collections.Generic;
using UnityEngine;
using LanleTix;

namespace Sushi
{
    public class BasicMixMinigame
    {
        /// <summary>
        /// One angular slice of the circle, covering [beginAngle, endAngle) in degrees within 0 to
        /// 360. Because it is a struct, a list element read into a local must be written back for
        /// wasProcessed to stick.
        /// </summary>
        private struct SegmentData
        {
            public float beginAngle;
            public float endAngle;
            public bool wasProcessed;
        }
        
        private readonly Transform cameraTransform;
        private readonly Transform circleCenterTransform;
        private readonly Transform spoonTransform;
        private readonly float containerRadius;
        private readonly Minigames.BasicMixMinigameConfig config;
        
        /// <summary>
        /// The spoon's rim position without the idle bob. ProcessSpoonIdleAnimation adds the bob to
        /// this value each frame, so the transform's actual height differs from it.
        /// </summary>
        private Vector3 targetPosition;
        private Quaternion targetRotation;
        
        private Vector3 CircleCenterPosition => circleCenterTransform.position;

        private readonly List<SegmentData> minigameSegments = new();

        public BasicMixMinigame(Transform cameraTransform,
            Transform spoonTransform,
            Transform circleCenterTransform,
            float containerRadius,
            Minigames.BasicMixMinigameConfig config,
            bool initialReposition)
        {
            this.cameraTransform = cameraTransform;
            this.circleCenterTransform = circleCenterTransform;
            this.spoonTransform = spoonTransform;
            this.containerRadius = containerRadius;
            this.config = config;
            PrepareSegments(config.CircleSegmentCount);
            if (initialReposition)
            {
                // Places the spoon on the rim on the camera's right side of the center, at the
                // center's height, facing along the tangent.
                targetPosition = ClampWorldSpacePositionToCircle(CircleCenterPosition + cameraTransform.right);
                targetRotation = GetSpoonRotation(targetPosition, clockwise: false);
                MoveSpoon();
            }
        }

        private Quaternion GetSpoonRotation(Vector3 worldPosition, bool clockwise)
        {
             var dirToCenter = worldPosition- CircleCenterPosition;
             // The cross product with up gives the tangent: for an offset of (1,0,0), the
             // counter-clockwise case gives (0,0,1).
             var newDir = clockwise ?  Vector3.Cross(Vector3.up, dirToCenter) : Vector3.Cross(dirToCenter, Vector3.up);
             return Quaternion.LookRotation(newDir);
        }
        
        private void PrepareSegments(int circleSegments)
        {
            // For example, 8 segments give 45 degrees each: [0,45), [45,90) and so on up to
            // [315,360).
            var rotationPerSegment = 360f / circleSegments;
            
            for (var i = 0; i < circleSegments; i++)
            {
                var angleBegin = i * rotationPerSegment;
                var angleEnd = (i + 1) * rotationPerSegment;
                
                minigameSegments.Add(new SegmentData
                {
                    beginAngle = angleBegin,
                    endAngle = angleEnd,
                    wasProcessed = false
                });
            }
        }

        public bool IsCompleted()
        {
            var processedSegmentsCount = 0;
            for (var index = 0; index < minigameSegments.Count; index++)
            {
                processedSegmentsCount += minigameSegments[index].wasProcessed ? 1 : 0;
            }
            
            // The threshold is a fraction: with 8 segments and 6 processed the ratio is 0.75,
            // which passes a threshold of 0.7. With an empty list the ratio is NaN and the
            // comparison returns false.
            return processedSegmentsCount / (float)minigameSegments.Count >= config.ProcessedSegmentsCompletePercentage;
        }
        
        /// <summary>
        /// Order matters: MoveSpoon sets the position to the target, the idle bob then overwrites
        /// it with the target plus a vertical offset, and only then is the segment under the spoon
        /// checked.
        /// </summary>
        public void Update(Vector2 input)
        {
            ProcessInput(input);
            MoveSpoon();
            ProcessSpoonIdleAnimation();
            UpdateSegmentsState();
        }

        private void ProcessInput(Vector2 input)
        {
            // With no input the previous target is kept, so the spoon stays put while its rotation
            // keeps easing and it keeps bobbing.
            if (input.sqrMagnitude <= 0)
            {
                return;
            }
            
            var nextWorldPosition = GetNextWorldPosition(input);
            var clampedWorldPosition = ClampWorldSpacePositionToCircle(nextWorldPosition);
            // The spoon faces its direction of travel, flattened to the ground plane.
            var targetDirection = (clampedWorldPosition - spoonTransform.position).With(y: 0).normalized;

            targetPosition = clampedWorldPosition;
            targetRotation = Quaternion.LookRotation(targetDirection);
        }

        private Vector3 GetNextWorldPosition(Vector2 input)
        {
            var currentPosition = spoonTransform.position;
            // The spoon's current direction from the center, in the circle's local space,
            // flattened and unit length.
            var currentPositionDirection = circleCenterTransform.InverseTransformPoint(currentPosition).With(y: 0).normalized;

            var inputOffsetWorldDirection = GetWorldSpaceOffsetForInput(input);
            var inputOffsetLocalDirection =
                circleCenterTransform.InverseTransformDirection(inputOffsetWorldDirection).With(y: 0).normalized;
            
            // Slerp clamps t to 0..1, so with MoveSpeed 5 and a 0.02 s frame the spoon's direction
            // turns a tenth of the way toward the input direction. Holding one direction therefore
            // settles the spoon on that side of the circle.
            var interpolatedNextPositionDirection =
                Vector3.Slerp(currentPositionDirection, inputOffsetLocalDirection, config.MoveSpeed * Time.deltaTime);
            // This gives a point one local unit from the center; ClampWorldSpacePositionToCircle
            // then rescales it to containerRadius.
            var worldPosition = circleCenterTransform.TransformPoint(interpolatedNextPositionDirection);
            return worldPosition;
        }

        private Vector3 GetWorldSpaceOffsetForInput(Vector2 input)
        {
            // Stick x maps to the camera's right and stick y to the camera's flattened forward, so
            // pushing up moves toward where the camera looks on the ground.
            var inputZeroedVector3 = new Vector3(input.x, 0, input.y).normalized;
            var camForward = cameraTransform.forward.With(y: 0).normalized;
            var cameraBasedRotation = Quaternion.LookRotation(camForward, Vector3.up);
            var rotatedInput = (cameraBasedRotation * inputZeroedVector3).With(y: 0).normalized;
            return rotatedInput;
        }

        private Vector3 ClampWorldSpacePositionToCircle(Vector3 worldSpacePosition)
        {
            // Height is dropped, so the result lies at the center's height, containerRadius world
            // units out in the same horizontal direction.
            var directionToWorldSpacePosition = (worldSpacePosition - CircleCenterPosition).With(y: 0);
            var circleEdgePositionForAngle =
                CircleCenterPosition + (directionToWorldSpacePosition.normalized * containerRadius);
            
            return circleEdgePositionForAngle;
        }

        private void MoveSpoon()
        {
            spoonTransform.position = targetPosition;
            // Position snaps to the target, while rotation eases toward it at a rate of
            // SpoonRotationSpeed times the frame time.
            spoonTransform.rotation = Quaternion.Lerp(spoonTransform.rotation, targetRotation, Time.deltaTime * config.SpoonRotationSpeed);
        }

        private void ProcessSpoonIdleAnimation()
        {
            // Offset oscillates between plus and minus IdlingAmplitude, driven by absolute game
            // time.
            var amplitude = Mathf.Sin(Time.time * config.IdlingFrequency) * config.IdlingAmplitude;
            var offsetVector = targetPosition + (Vector3.up * amplitude);
            spoonTransform.position = offsetVector;
        }

        private void UpdateSegmentsState()
        {
            var spoonHeadLocalPosition = circleCenterTransform.InverseTransformPoint(spoonTransform.position);
            var spoonPositionIn2DSpace = new Vector2(x: spoonHeadLocalPosition.x, y: spoonHeadLocalPosition.z);

            for (var index = 0; index < minigameSegments.Count; index++)
            {
                var segment = minigameSegments[index];
                var currentBeginAngle = segment.beginAngle;
                var currentEndAngle = segment.endAngle;
                // SignedAngle returns -180..180, and the +180 shift maps it into the 0..360 range
                // used by the segments. For example, a spoon at local +x gives 0 + 180 = 180, and
                // one at local -z gives -90 + 180 = 90.
                var angle = Vector2.SignedAngle(Vector2.right, spoonPositionIn2DSpace) + 180f;
                
                if (segment.wasProcessed == false && angle >= currentBeginAngle && angle < currentEndAngle)
                {
                    segment.wasProcessed = true;
                    // Writes the modified struct copy back into the list.
                    minigameSegments[index] = segment;
                }
            }
        }

        public void DrawGizmos()
        {
            if (circleCenterTransform == null || minigameSegments == null)
            {
                return;
            }
            
            // The previous matrix is restored afterwards so later gizmo drawing is unaffected.
            var oldMatrix = Gizmos.matrix;
            Gizmos.matrix = circleCenterTransform.localToWorldMatrix;

            for (var segmentIndex = 0; segmentIndex < minigameSegments.Count; segmentIndex++)
            {
                // Each segment is drawn as a straight chord between its two boundary angles.
                var fromPos = GetPositionOnCircleXZ(minigameSegments[segmentIndex].beginAngle, containerRadius);
                var toPos = GetPositionOnCircleXZ(minigameSegments[segmentIndex].endAngle, containerRadius);
                Gizmos.color = minigameSegments[segmentIndex].wasProcessed ? Color.green : Color.red;
                Gizmos.DrawLine(fromPos, toPos);
            }

            Gizmos.matrix = oldMatrix;
        }

        private Vector3 GetPositionOnCircleXZ(float angleInDegrees, float radius)
        {
            // The negated cosine and sine match the +180 shift in UpdateSegmentsState. Angle 0
            // gives (-r,0,0), where SignedAngle returns -180, and angle 90 gives (0,0,-r), where
            // it returns -90.
            float angleInRadians = angleInDegrees / 360f * Mathf.PI * 2f;
            float x = -Mathf.Cos(angleInRadians) * radius;
            float z = -Mathf.Sin(angleInRadians) * radius;
            return new Vector3(x, 0, z);
        }
    }
}
