using UnityEngine;

namespace CS.Gallarix
{
    /// <summary>
    /// Marks a product part thrown by a cardboard. Its first hit ends the throw: hitting the player
    /// adds the time penalty to the leaderboards run; the mark is then removed, so the part is an
    /// ordinary movable again.
    /// </summary>
    public class GallarixCardboardThrownMovable : MonoBehaviour
    {
        private float penaltyOnPlayerHit;

        public void Initialize(float penaltyOnPlayerHit)
        {
            this.penaltyOnPlayerHit = penaltyOnPlayerHit;
        }

        private void OnCollisionEnter(Collision collision)
        {
            if (collision.gameObject.GetComponentInParent<Player>() != null && LeaderboardsManager.Me != null)
            {
                LeaderboardsManager.Me.AddTime(penaltyOnPlayerHit);
            }
            Destroy(this);
        }
    }
}
