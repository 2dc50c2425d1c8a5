/*
 * Keeps a physics object inside the shack's horizontal bounds, read from configuration in
 * OnEnable. Each frame, while its height is within the vertical bounds, reaching or crossing an X
 * or Z limit launches it back toward throwBackPosition with an upward push and marks it as flying.
 * While flying outside the limits its colliders are switched off; once back inside they come on
 * again and the flag clears.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Shelter
{
    public class ThrowOutProtector : MonoBehaviour
    {
        [SerializeField] private float velocityY = 6.0f;
        [SerializeField] private float velocityX = 6.0f;
        [SerializeField] private float velocityZ = 6.0f;

        [SerializeField] private Rigidbody rb;

        [SerializeField] private List<Collider> colliders;

        private float minPosX;
        private float maxPosX;

        private float minPosY;
        private float maxPosY;

        private float minPosZ;
        private float maxPosZ;

        [SerializeField] private Vector3 throwBackPosition;

        private bool isFlying;

        private void OnEnable()
        {
            Configuration.ShelterOutdoorsConfigurationNode.Bounds3D shackBounds =
                Game.Configurations.Shelter.Outdoors.ShackBounds;
            minPosX = shackBounds.boundsX.minBounds;
            maxPosX = shackBounds.boundsX.maxBounds;

            minPosY = shackBounds.boundsY.minBounds;
            maxPosY = shackBounds.boundsY.maxBounds;

            minPosZ = shackBounds.boundsZ.minBounds;
            maxPosZ = shackBounds.boundsZ.maxBounds;
        }

        private void Update()
        {
            // Above or below the vertical bounds nothing is checked, and colliders keep their last
            // state.
            if (transform.position.y > maxPosY || transform.position.y < minPosY)
            {
                return;
            }

            if (CheckWeaponPosition() && !isFlying)
            {
                ThrowObjectBack();
            }

            if (isFlying)
            {
                // isFlying stays set until the object is back inside: colliders go off while the
                // object is at the edge and on again once it is back inside.
                if (transform.position.x <= minPosX || transform.position.z <= minPosZ ||
                    transform.position.x >= maxPosX || transform.position.z >= maxPosZ)
                {
                    SetDesiredCollidersState(false);
                }
                else
                {
                    isFlying = false;
                    SetDesiredCollidersState(true);
                }
            }
            else
            {
                // Inside while not flying, colliders are set on every frame.
                if (transform.position.x >= minPosX && transform.position.z >= minPosZ &&
                    transform.position.x <= maxPosX && transform.position.z <= maxPosZ)
                {
                    isFlying = false;
                    SetDesiredCollidersState(true);
                }
            }
        }

        private bool CheckWeaponPosition()
        {
            // Limits count as outside: an X exactly at maxPosX triggers a throw.
            return transform.position.x <= minPosX || transform.position.z <= minPosZ ||
                   transform.position.x >= maxPosX || transform.position.z >= maxPosZ;
        }

        private void ThrowObjectBack()
        {
            if (!isFlying)
            {
                SetDesiredCollidersState(true);
            }

            // Velocity points from the object toward throwBackPosition: at (10,0,0) with the
            // target at the origin, direction is (1,0,0) and velocity (-6, 6, 0) with default
            // speeds.
            var direction = (transform.position - throwBackPosition).normalized;

            rb.velocity = new Vector3(-direction.x * velocityX, velocityY, -direction.z * velocityZ);

            isFlying = true;
        }

        private void SetDesiredCollidersState(bool desiredState)
        {
            foreach (Collider col in colliders)
            {
                col.enabled = desiredState;
            }
        }
    }
}
