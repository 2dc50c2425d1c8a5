/*
 * Moves the decoration camera in one of two modes. In stepped mode, smoothHorizontalMove is off
 * and step transforms are set; horizontal input jumps between neighbouring transforms. In smooth
 * mode, the camera slides along the axis picked by horizontalMoveAlong, limited to the local
 * bounds from Init. Every move ends in LockCamera, which asks the locked stand to move the real
 * camera and runs callbacks when it finishes. SetStepPositions must run before Enter or
 * HandleCameraMovement, because both read positions.Length. Vertical input is not applied here; it
 * is only reported to the caller as a direction.
 */
namespace Pizza.Decoration
{
    using System.Linq;
    using UnityEngine;
    
    public class PizzaDecorationCameraComponentBase : MonoBehaviour
    {
        /// <summary>
        /// Duration used by LockCamera for the stand's camera move, unless a single move was
        /// requested without delay.
        /// </summary>
        public static float cameraVerticalMoveTime  = 0.7f;
        
        [SerializeField] private Transform viewCameraTransform;
        [SerializeField] private bool smoothHorizontalMove;
        [SerializeField] private Vector3 horizontalMoveAlong;
        
        public           Transform         ViewCameraTransform => viewCameraTransform;

        /// <summary>
        /// Set by Enter and cleared in LockCamera's completion callback, so at most one move runs
        /// with zero duration.
        /// </summary>
        private bool ignoreNextMoveTime = false;
        
        public event System.Action<int, bool> OnBeforeDecorationSpotChanged;
        public event System.Action<int> OnAfterDecorationSpotChanged;
        
        private Vector3     minCameraPosition;
        private Vector3     maxCameraPosition;
        private Transform[] positions;

        /// <summary>
        /// Changes only when a stepped move completes, so during the move it still holds the old
        /// spot.
        /// </summary>
        public int CurrentSpotIndex { get; private set; }

        private bool UsesPositionsMovement => !smoothHorizontalMove && positions.Length > 0;
        
        public void Init(Vector3 minLocalPositions, Vector3 maxLocalPositions)
        {
            minCameraPosition = minLocalPositions;
            maxCameraPosition = maxLocalPositions;
        }

        public void SetStepPositions(Transform[] stepPositions)
        {
            positions = stepPositions;
        }

        /// <summary>
        /// With singleIgnoreTime true the first move lasts 0 seconds. In stepped mode, a position
        /// matching no step transform does nothing and onEnter never runs.
        /// </summary>
        public virtual void Enter(Vector3 position, System.Action onEnter = null, bool singleIgnoreTime = false)
        {
            ignoreNextMoveTime = singleIgnoreTime;
            
            if (!smoothHorizontalMove)
            {
                MoveToSpotWithPosition(position, onEnter);
                return;
            }

            MoveCameraTransfromToPosition(position, onEnter);
        }

        /// <summary>
        /// Example: at spot 2, next gives 3 and previous gives 1; results outside the array are
        /// rejected by MoveBetweenSpots.
        /// </summary>
        private int GetNextSpotID(bool next)
        {
            if (!next)
            {
                return CurrentSpotIndex - 1;
            }

            return CurrentSpotIndex + 1;
        }

        public bool GetCurrentPosition(out int currentIndex)
        {
            // int.MinValue marks "no step index" when smooth movement is used or no step positions
            // exist.
            currentIndex = int.MinValue;
            
            if (UsesPositionsMovement)
            {
                currentIndex = CurrentSpotIndex;
                return true;
            }

            return false;
        }

        public bool GetPosition(int index, out Vector3 position)
        {
            position = Vector3.zero;
            
            if (UsesPositionsMovement && positions.Length > index)
            {
                position = positions[index].position;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Horizontal input wins: if it moved the camera, false is returned and vertical input is
        /// ignored that frame. On a joystick with a scrollable phone, a pinned phone element also
        /// blocks the vertical result.
        /// </summary>
        public bool HandleCameraMovement(out bool next)
        {
            next = false;
            
            if (HandleHorizontalMovement())
            {
                return false;
            }
            
            if (Game.Input.JoystickControl && Game.Input.PhoneScrollable)
            {
                if (Baking.GUI.PhoneUI.PhoneController.Me?.PinnedElement != null)
                {
                    return false;
                }
            }

            return HandleVerticalMovement(out next);
        }

        private bool HandleVerticalMovement(out bool next)
        {
            next = false;
            float vertical = 0f;
            
            if (Game.Input.JoystickControl)
            {
                vertical = Game.Input.CameraVertical.GetAxisRaw();
            }
            else
            {
                vertical = Game.Input.MoveVertical.GetAxisRaw();
            }

            // Any non-zero vertical value counts as a request; positive means next, negative means
            // previous.
            if (vertical != 0)
            {
                if (vertical > 0f)
                {
                    next = true;
                }

                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Masks a vector by horizontalMoveAlong, e.g. mask (1,0,0) turns (3,2,5) into (3,0,0).
        /// </summary>
        private Vector3 GetPositionAlongAxis(Vector3 A)
            => new(A.x * horizontalMoveAlong.x, A.y * horizontalMoveAlong.y, A.z * horizontalMoveAlong.z);

        private bool CheckMoveVectors(Vector3 toCheck, Vector3 minAlongAxis, Vector3 maxAlongAxis)
        {
            // Only the first axis with a positive mask is tested; with no positive axis every move
            // is accepted.
            if (horizontalMoveAlong.x > 0f)
            {
                return minAlongAxis.x <= toCheck.x && maxAlongAxis.x >= toCheck.x;
            }

            if (horizontalMoveAlong.y > 0f)
            {
                return minAlongAxis.y <= toCheck.y && maxAlongAxis.y >= toCheck.y;
            }

            if (horizontalMoveAlong.z > 0f)
            {
                return minAlongAxis.z <= toCheck.z && maxAlongAxis.z >= toCheck.z;
            }
            
            return true;
        }

        private bool IsProperMove(Vector3 finalPos)
        {
            var toCheck = GetPositionAlongAxis(finalPos);
            var min = GetPositionAlongAxis(minCameraPosition);
            var max = GetPositionAlongAxis(maxCameraPosition);
            
            return CheckMoveVectors(toCheck, min, max);
        }

        private Vector3 GetMoveDirectionVector()
        {
            if (horizontalMoveAlong.x > 0f)
            {
                return ViewCameraTransform.right;
            }
            
            if (horizontalMoveAlong.y > 0f)
            {
                return viewCameraTransform.up;
            }
            
            return ViewCameraTransform.forward;
        }
        
        /// <summary>
        /// Example: horizontal 1 with deltaTime 0.02 gives a step of 0.02 along the camera's chosen
        /// direction. The view transform is first snapped to the main camera; if the result leaves
        /// the bounds, the position from before that snap is returned.
        /// </summary>
        private Vector3 GetSmoothMovePosition(float horizontalMove, float time)
        {
            Vector3 moveDirection = GetMoveDirectionVector() * horizontalMove * time;
            var oldPosition = ViewCameraTransform.position;
            ViewCameraTransform.position = Camera.main.transform.position;

            var localMoveDirection = viewCameraTransform.localPosition + moveDirection;

            if (IsProperMove(localMoveDirection))
            {
                return viewCameraTransform.position + moveDirection;
            }
            
            return oldPosition;
        }

        private bool HandleHorizontalMovement()
        {
            float horizontal = 0f;

            if (Game.Input.JoystickControl)
            {
                horizontal = Game.Input.CameraHorizontal.GetAxis();
            }
            else
            {
                horizontal = Game.Input.MoveHorizontal.GetAxis();
            }

            if (horizontal != 0f)
            {
                if (!smoothHorizontalMove && positions.Length > 0)
                {
                    // Emits OnBeforeDecorationSpotChanged with the current index and whether the
                    // target is in range. This fires before the move, even when MoveBetweenSpots
                    // then rejects the target, e.g. going back from spot 0.
                    var nextSpotID = GetNextSpotID(horizontal > 0f);

                    if (nextSpotID != CurrentSpotIndex)
                    {
                        OnBeforeDecorationSpotChanged?.Invoke(CurrentSpotIndex, nextSpotID >= 0 && nextSpotID < positions.Length);
                        MoveBetweenSpots(nextSpotID, null);
                        return true;
                    }
                }
                else
                {
                    // Smooth mode also pushes the transform to the locked stand each frame, so the
                    // real camera follows without a timed move.
                    viewCameraTransform.position = GetSmoothMovePosition(horizontal, Time.deltaTime);

                    if (Stand.LockedStand != null)
                    {
                        Stand.LockedStand?.ForceMoveCamera(viewCameraTransform, Time.deltaTime);
                    }

                    return true;
                }
                
            }

            return false;
        }

        private void MoveToSpotWithPosition(Vector3 position, System.Action onEnd)
        {
            // The spot is found by its world position, so Enter must be given exactly a step
            // transform's position.
            var findedTransform = positions.FirstOrDefault(pos => pos.position == position);

            if (findedTransform != null)
            {
                for (int i = 0; i < positions.Length; i++)
                {
                    if (positions[i] == findedTransform)
                    {
                        MoveBetweenSpots(i, onEnd);
                    }
                }
            }
        }

        private void MoveBetweenSpots(int nextSpotIndex, System.Action onEnd = null)
        {
            if (nextSpotIndex < 0 || nextSpotIndex > positions.Length - 1)
            {
                return ;
            }
            
            // On completion the index is stored first, then the caller's callback runs, then
            // OnAfterDecorationSpotChanged, so listeners see the new CurrentSpotIndex.
            LockCamera(positions[nextSpotIndex], () =>
            {
                CurrentSpotIndex = nextSpotIndex;
                onEnd?.Invoke();
                OnAfterDecorationSpotChanged?.Invoke(nextSpotIndex);
            });
        }

        private Vector3 ClampLocalPosition(Vector3 position)
        {
            var result = position;
            
            // Clamps only the first positive axis of horizontalMoveAlong, matching the test in
            // CheckMoveVectors.
            if (horizontalMoveAlong.x > 0f)
                
            {
                result.x = Mathf.Clamp(position.x, minCameraPosition.x, maxCameraPosition.x);
            }
            else if (horizontalMoveAlong.y > 0f)
            {
                result.y = Mathf.Clamp(position.y, minCameraPosition.y, maxCameraPosition.y);
            }
            else if (horizontalMoveAlong.z > 0f)
            {
                result.z = Mathf.Clamp(position.z, minCameraPosition.z, maxCameraPosition.z);
            }

            return result;
        }

        private void MoveCameraTransfromToPosition(Vector3 position, System.Action onEnd)
        {
            viewCameraTransform.position = position;

            // Out-of-bounds entry positions are clamped in local space instead of being rejected.
            if (!IsProperMove(viewCameraTransform.localPosition))
            {
                viewCameraTransform.localPosition = ClampLocalPosition(viewCameraTransform.localPosition);
            }
            
            LockCamera(viewCameraTransform, onEnd);
        }
        
        private void LockCamera(Transform whereTo, System.Action onEnd)
        {
            viewCameraTransform.position = whereTo.position;
            
            // Without a locked stand only the view transform moves, and onEnd and the completion
            // events never fire.
            if (Stand.LockedStand != null)
            {
                Stand.LockedStand?.TryRotateAndMoveCamera(whereTo, ignoreNextMoveTime ? 0f : cameraVerticalMoveTime, null, () =>
                {
                    ignoreNextMoveTime = false;
                    onEnd?.Invoke();
                });
            }
        }
    }
}
