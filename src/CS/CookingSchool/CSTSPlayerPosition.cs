/*
 * Setup step that moves the player to the playerPosition transform's position and rotation, then
 * re-initialises mouse look from that transform so it matches the new facing.
 */
namespace CS.CookingSchool
{
    using UnityEngine;
    
    public class CSTSPlayerPosition : MonoBehaviour, ICookSchoolTaskSetupElement
    {
        public Transform playerPosition = null;
        
        public void Apply()
        {
            Debug.Log("<size=24>Move player</size>");
            Player.Me.transform.position = playerPosition.position;
            Player.Me.transform.rotation = playerPosition.rotation;
            Player.Me.m_MouseLook.Init(playerPosition, playerPosition);
        }
    }
}
