/*
 * Setup step that locks walking and camera rotation, then tweens the player's yaw and the camera's
 * pitch over focusTime so the view turns to face cameraTarget.
 */
namespace CS.CookingSchool
{
    using DG.Tweening;
    using UnityEngine;
    
    public class CSTSLockAndRotateCamera : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public Transform cameraTarget;
        public float focusTime;
        
        public void Apply()
        {
            Player.Me.LockAbilityForSchool(PlayerActionAbility.RotateCamera);
            Player.Me.LockAbilityForSchool(PlayerActionAbility.Walk);
            // The temporary transform is placed at the camera under the player's parent and aimed
            // at the target, so its local angles are the yaw and pitch to tween to.
            Transform t = new GameObject().transform;
            t.SetParent(Player.Me.transform.parent);
            t.position = Camera.main.transform.position;
            t.LookAt(cameraTarget.position);
            Player.Me.transform.DOLocalRotate(new Vector3(0, t.localEulerAngles.y), focusTime);
            Camera.main.transform.DOLocalRotate(new Vector3(t.localEulerAngles.x, 0), focusTime)
                .OnComplete(() =>
                {
                    // Once the turn ends, mouse look is set to the final angles so it carries on
                    // from where the camera now points.
                    Player.Me.m_MouseLook.RotatePlayer(Camera.main.transform.localEulerAngles.x, Player.Me.transform.localEulerAngles.y);
                });
            // Destroying the helper right away is fine because its angles have already been read
            // into both tween targets.
            Destroy(t.gameObject);
        }
    }
}
