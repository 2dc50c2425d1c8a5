/*
 * Behaviour tree tasks that read and drive a Mutant or FlyingMutant component. Conditionals turn
 * mutant state, such as movability, fright, life, a damage animation or distance to a target, into
 * Success or Failure. Actions change that state: they toggle movement, pick destination and end
 * spawn points, despawn the mutant and set the animator's State and Movement parameters. Tasks
 * share state only through the mutant, mainly NextDestinationPoint, PresentDestinationPoint,
 * StartSpawnPoint and EndSpawnPoint, so the tree's order decides, for instance, that an end point
 * is chosen before arrival at it is tested.
 */
using System.Linq;
using BehaviorDesigner.Runtime.Tasks;
using DG.Tweening.Core;
using DG.Tweening;
using UnityEngine;
using LanleTix;
using BehaviorTree;

namespace Shelter
{
    namespace Mutants
    {
        /// <summary>
        /// This action enables or disables mutants to move
        /// </summary>
        public class ChangeMutantMovability : MonoAction<Mutant>
        {
            public bool unlockMutantMove = true;

            public override TaskStatus OnUpdate()
            {
                Component.canMove = unlockMutantMove;
                // The mutant's movement state is refreshed after each write of canMove, and the
                // task succeeds in a single tick.
                Component.UpdateMovementState();
                return TaskStatus.Success;
            }
        }

        /// <summary>
        /// This actions checks if mutant is on next point
        /// </summary>
        public class CheckIfArrivedToDestination : MonoConditional<Mutant>
        {
            public float distanceTollerance = 2;

            public override TaskStatus OnUpdate()
            {
                // Height is dropped from both positions, so arrival is judged on the ground plane.
                // A mutant at (0, 5, 0) and a point at (1, 0, 1) are about 1.41 apart, which is
                // under the default tolerance of 2, so the task succeeds.
                var pos = new Vector3(this.transform.position.x, 0, this.transform.position.z);
                if (Component.NextDestinationPoint.IsNull())
                {
                    // With no next point, the task requests one and fails this tick; arrival can
                    // only be checked on a later tick.
                    Component.GetNextDestPoint();
                    return TaskStatus.Failure;
                }

                var neededPos = new Vector3(Component.NextDestinationPoint.Position.x, 0, Component.NextDestinationPoint.Position.z);
                if (Vector3.Distance(pos, neededPos) < this.distanceTollerance)
                {
                    return TaskStatus.Success;
                }

                return TaskStatus.Failure;
            }
        }

        public class DespawnMutantAction : MonoAction<Mutant>
        {
            /// <summary>
            /// Despawns in OnStart without the spawn point report that DestroyMutant makes first.
            /// </summary>
            public override void OnStart()
            {
                Component.DespawnMutant();
            }
        }

        public class DestroyMutant : MonoAction<Mutant>
        {
            public override TaskStatus OnUpdate()
            {
                // Lure-spawned mutants skip the report to the mutants manager; all others report
                // their mutantType before despawning.
                if (!Component.IsSpawnedViaLure)
                {
                    TemporalSingleton<ShelterMutantsManager>.Me.ReportBackToSpawnPoint(Component.mutantType);
                }

                Component.DespawnMutant();

                return TaskStatus.Success;
            }
        }

        public class DoesFlyingMutantArrivedToEndSpawnPoint : MonoConditional<FlyingMutant>
        {
            public float distanceTollerance = 2;

            public override TaskStatus OnUpdate()
            {
                // Starting dist at the tolerance makes the check fail while releasedSpawnPoint is
                // false, since a value is never less than itself. Unlike the ground-plane checks,
                // the released case measures full 3D distance, height included.
                var dist = this.distanceTollerance;

                if (Component.releasedSpawnPoint)
                {
                    dist = Vector3.Distance(Component.transform.position, Component.EndSpawnPoint.transform.position);
                }

                if (dist < this.distanceTollerance)
                {
                    return TaskStatus.Success;
                }

                return TaskStatus.Failure;
            }
        }

        public class DoesFlyingMutantHaveToGoBack : MonoConditional<FlyingMutant>
        {
            public override TaskStatus OnUpdate()
            {
                // Succeeds when the spawn point has been released or a lure requires hiding; fails
                // only when neither holds.
                if (!Component.releasedSpawnPoint && !Component.IsSupposedToHideDueToLure)
                {
                    return TaskStatus.Failure;
                }

                return TaskStatus.Success;
            }
        }

        public class DoesMutantArrivedToEndSpawnPoint : MonoConditional<Mutant>
        {
            public float distanceTollerance = 2;

            public override TaskStatus OnUpdate()
            {
                // Uses the same ground-plane comparison as CheckIfArrivedToDestination, but
                // against EndSpawnPoint, which must already be set, for example by
                // MutantStartFindEndPoint.
                var pos = new Vector3(Component.transform.position.x, 0, Component.transform.position.z);
                var neededPos = new Vector3(Component.EndSpawnPoint.transform.position.x, 0, Component.EndSpawnPoint.transform.position.z);
                if (Vector3.Distance(pos, neededPos) < this.distanceTollerance)
                {
                    return TaskStatus.Success;
                }

                return TaskStatus.Failure;
            }
        }

        public class FlyingMutantGetNextDestinationAction : MonoAction<FlyingMutant>
        {
            public override TaskStatus OnUpdate()
            {
                // Maps the boolean from GetNextDestPoint straight onto Success or Failure.
                if (!Component.GetNextDestPoint())
                {
                    return TaskStatus.Failure;
                }

                return TaskStatus.Success;
            }
        }

        public class FlyingMutantMoveToDestinationAction : MonoAction<FlyingMutant>
        {
            public override TaskStatus OnUpdate()
            {
                // Only checks that a next point exists. When one is missing, it requests one and
                // the task fails for this tick.
                if (Component.NextDestinationPoint.IsNull())
                {
                    Component.GetNextDestPoint();
                    return TaskStatus.Failure;
                }

                return TaskStatus.Success;
            }
        }

        /// <summary>
        /// The flying mutant will find a point to relase its spawn spot.
        /// </summary>
        public class FlyingMutantStartFindEndPoint : MonoAction<FlyingMutant>
        {
            public override void OnStart()
            {
                // Setting the end point to the start point sends the flying mutant back to where
                // it spawned; the route is computed from the start point.
                Component.EndSpawnPoint = Component.StartSpawnPoint;
                Component.CalculateMovementRoute(Component.StartSpawnPoint);
            }
        }

        /// <summary>
        /// returns success if mutant cant move and has collided with another mutant, failure otherwise
        /// </summary>
        public class IsBlockedConditional : MonoConditional<Mutant>
        {
            public override TaskStatus OnUpdate()
            {
                // Success needs both a stopped mutant and a recorded collision. A moving mutant,
                // or a missing collidedMutant, fails.
                if (Component.canMove || Component.collidedMutant.IsNull())
                {
                    return TaskStatus.Failure;
                }

                return TaskStatus.Success;
            }
        }

        public class isFrightenedConditional : MonoConditional<Mutant>
        {
            public override TaskStatus OnUpdate()
            {
                if (!Component.isFrightened)
                {
                    return TaskStatus.Failure;
                }

                return TaskStatus.Success;
            }
        }

        public class IsMutantAlive : MonoConditional<Mutant>
        {
            public override TaskStatus OnUpdate()
            {
                if (!Component.IsAlive)
                {
                    return TaskStatus.Failure;
                }

                return TaskStatus.Success;
            }
        }

        public class IsMutantPerformingGotDamageAnimation : MonoConditional<Mutant>
        {
            public override TaskStatus OnUpdate()
            {
                if (!Component.isPerformingGotDamageAnimation)
                {
                    return TaskStatus.Failure;
                }

                return TaskStatus.Success;
            }
        }

        public class MutantGetNextDestinationAction : MonoAction<Mutant>
        {
            public override TaskStatus OnUpdate()
            {
                if (!Component.GetNextDestPoint())
                {
                    return TaskStatus.Failure;
                }

                return TaskStatus.Success;
            }
        }

        /// <summary>
        /// gets next destination point for mutant
        /// </summary>
        public class MutantGetNextDestPoint : MonoAction<Mutant>
        {
            MutantDestPoint destPoint;

            public override void OnStart()
            {
                Component.GetNextDestPoint();
            }
        }

        public class MutantMoveToDestinationAction : MonoAction<Mutant>
        {
            public override TaskStatus OnUpdate()
            {
                if (Component.NextDestinationPoint.IsNull())
                {
                    Component.GetNextDestPoint();
                    return TaskStatus.Failure;
                }

                return TaskStatus.Success;
            }
        }

        public class MutantPlayGotDamageAnimation : MonoAction<Mutant>
        {
            public override TaskStatus OnUpdate()
            {
                Component.PlayGotHitAnimation();
                return TaskStatus.Success;
            }
        }

        /// <summary>
        /// Find a point where the mutant will destroy his spawn spot
        /// </summary>
        public class MutantStartFindEndPoint : MonoAction<Mutant>
        {
            public override void OnStart()
            {
                // Which pool of spawn points is used depends on whether this mutant is a
                // FlyingMutant.
                var points = TemporalSingleton<ShelterMutantsManager>.Me.GetSpawnPoints(Component is FlyingMutant);
                // Only points whose SpawnPointsGroup differs from the start point's qualify, so
                // the end point never lies in the starting group. One of them is chosen at random.
                Component.EndSpawnPoint = points.Where(x => x.SpawnPointsGroup != Component.StartSpawnPoint.SpawnPointsGroup).RandomElement();
                Component.CalculateMovementRoute(Component.StartSpawnPoint);
            }
        }

        public class SetDestinationPointAsPresent : MonoAction<Mutant>
        {
            public override TaskStatus OnUpdate()
            {
                // The previous point is freed before the next one becomes present. The
                // null-conditional covers the case where no point has been present yet.
                Component.PresentDestinationPoint?.SetFree();

                Component.PresentDestinationPoint = Component.NextDestinationPoint;

                return TaskStatus.Success;
            }
        }

        /// <summary>
        /// Action to set a specific animation of mutant
        /// </summary>
        public class SetMutantAnimation : MonoAction<Mutant>
        {
            public MutantAnimation animationToSet;
            int currentAnimation;

            public override void OnStart()
            {
                // The animator's integer State parameter is written only when it differs from the
                // enum value cast to int, so an unchanged state is left alone.
                this.currentAnimation = Component.mutantAnimator.GetInteger("State");
                if (this.currentAnimation != (int)this.animationToSet)
                {
                    Component.mutantAnimator.SetInteger("State", (int)this.animationToSet);
                }
            }
        }

        public class SetMutantAnimationWithBlend : MonoAction<Mutant>
        {
            public MutantAnimation animationToSet;
            public float blendState;
            public bool smoothBlend;
            public float smoothBlendTime;
            int currentAnimation;

            public override void OnStart()
            {
                this.currentAnimation = Component.mutantAnimator.GetInteger("State");
                if (this.currentAnimation != (int)this.animationToSet)
                {
                    Component.mutantAnimator.SetInteger("State", (int)this.animationToSet);
                }

                if (this.smoothBlend)
                {
                    // With smoothBlend, the Movement float is tweened from its current value to
                    // blendState over smoothBlendTime seconds, for example 0 to 1 over 0.5 s.
                    // Otherwise it jumps to blendState at once.
                    DOTween.To(this.MovementParamGetter, this.MovementParameterSetter, this.blendState, this.smoothBlendTime);
                }
                else
                {
                    Component.mutantAnimator.SetFloat("Movement", this.blendState);
                }
            }

            /// <summary>
            /// This getter and the setter below give DOTween access to the animator's Movement
            /// parameter: it is read when the tween starts and written at each tween step.
            /// </summary>
            private float MovementParamGetter()
            {
                return Component.mutantAnimator.GetFloat("Movement");
            }

            private void MovementParameterSetter(float value)
            {
                Component.mutantAnimator.SetFloat("Movement", value);
            }
        }

        public class ShouldBeIdle : MonoConditional<Mutant>
        {
            public override TaskStatus OnUpdate()
            {
                // Idle is the inverse of canMove: Success when the mutant may not move, Failure
                // when it may.
                if (!Component.canMove)
                {
                    return TaskStatus.Success;
                }

                return TaskStatus.Failure;
            }
        }
    }
}
