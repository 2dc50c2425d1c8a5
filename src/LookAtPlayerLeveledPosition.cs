/*
 * Each frame turns this object toward the player at its own height, so its forward direction never
 * tilts up or down.
 */
using UnityEngine;

public class LookAtPlayerLeveledPosition : MonoBehaviour
{
    private void Update()
    {
        if(Player.Me == null)
        {
            return;
        }

        var playerPosition = Player.Me.transform.position;
        var currentPosition = transform.position;
        transform.LookAt(new Vector3(playerPosition.x, currentPosition.y, playerPosition.z), transform.up);
    }
}
