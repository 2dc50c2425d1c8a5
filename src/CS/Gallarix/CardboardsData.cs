/*
 * Asset of tuning values for cardboard enemies that designers can edit: spawn timing and limits,
 * dissolve duration, disappear windows and cooldown, attack timing, hit penalty and throw force.
 */
using UnityEngine;

namespace CS.Gallarix
{
    [CreateAssetMenu(fileName = "GallarixCardboardsData", menuName = "ScriptableObjects/Gallarix/CardboardsData")]
    public class CardboardsData : ScriptableObject
    {
        public float firstEnemyTimeDelay =0;
        public int maxEnemiesSpawned = 4;
        public float enemyDissolveTime = 0.7f;
        public float secondEnemyTimeDelay = 15f;
        public float thirdEnemyTimeDelay = 15f;

        /// <summary>
        /// Each min/max pair defaults to equal values, so the delay stays fixed until the asset is
        /// edited.
        /// </summary>
        public float enemyMinSpawnDelay = 5;
        public float enemyMaxSpawnDelay = 5;

        public float enemyMinDisappearTime = 10;
        public float enemyMaxDisappearTime = 10;

        public float enemyStartAttackAfterTime = 5;
        public float enemyAttackInterval = 7;

        public float enemyDisappearingCooldownTime = 90;
        public float enemyPlayerHitTimePenalty = 10;

        public int enemyDisappearingMinEnemiesCondition = 2;

        public float cardboardThrowForce = 0.3f;
    }
}
