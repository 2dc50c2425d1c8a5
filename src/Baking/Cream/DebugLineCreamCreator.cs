/*
 * Test driver for the controller. Each frame it casts a ray from the main camera forward against
 * the Default and Paintable layers. Holding Z then draws line cream at the hit point, releasing Z
 * ends the stroke, and holding X erases.
 */
using UnityEngine;

namespace Baking.Cream
{
    public class DebugLineCreamCreator : MonoBehaviour
    {
        [SerializeField] private CreamComponentsController creamComponentsController;

        private RaycastHit raycastHit;

        private void Update()
        {
            HandleRaycast();
            HandleInput();
        }

        private void HandleRaycast()
        {
            Transform cameraTransform = Camera.main.transform;
            Physics.Raycast(cameraTransform.position, cameraTransform.forward, out raycastHit, float.MaxValue, LayerMask.GetMask("Default", "Paintable"));
        }

        private void HandleInput()
        {
            // The parent is null, so new components are created without a parent transform.
            if (Input.GetKey(KeyCode.Z))
                creamComponentsController.Execute<LineCreamComponent>(raycastHit.point, null);
            if (Input.GetKeyUp(KeyCode.Z))
                creamComponentsController.Break();
            // GetKey fires on every frame the key is held, so holding X removes one component per
            // frame.
            if (Input.GetKey(KeyCode.X))
                creamComponentsController.Erase();
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(raycastHit.point, 0.1f);
        }
    }
}
