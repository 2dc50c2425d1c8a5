/*
 * Controls a monster plant. When the player comes within attackTriggerDistance it starts its
 * attack animation after a random delay, and it stops the attack when the player leaves. While
 * alive it shows a knife hint. On death it plays a sound, switches the animator to dead and swaps
 * the live collider for the dead ones. ApplySaveData restores the dead look without the sound.
 */
using System.Collections;
using DarkTonic.MasterAudio;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Shelter.Farm
{
    public class SeedlingMonster : MonoBehaviour
    {
        [SerializeField] private Animator monsterPlantAnimator;
        [SerializeField] private Collider liveMonsterPlantCollider;
        [SerializeField] private GameObject deadMonsterColliders;

        [SerializeField] [Header ("Sounds")] private string hissingSound;
        [SerializeField] private float hissingSoundDelay;
        [SerializeField] private string deathSound;
        [SerializeField] private float deathSoundDelay;
        [SerializeField] private float minAnimationSoundDelay = 0f;
        [SerializeField] private float maxAnimationSoundDelay = 3f;

        [SerializeField] private float attackTriggerDistance = 2f;
           
        private static readonly int Dead = Animator.StringToHash (
                                                        "IsDead");
            
        private static readonly int IsAttacking =
            Animator.StringToHash ("IsAttacking");

        public Seedling Owner { get; set; }

        private bool isDead;

        public bool IsDead
        {
            get => isDead;
            private set => isDead = value;
        }

        private bool isAttacking;

        private Player player;

        /// <summary>
        /// Each activation starts the monster alive and idle, including when Seedling.SetState
        /// switches to Monster.
        /// </summary>
        private void OnEnable ()
        {
            IsDead = false;
            isAttacking = false;
            player = Player.Me;
        }

        private void Update ()
        {
            // isAttacking flips at once, so the coroutine starts only once per approach.
            if (Vector3.Distance (transform.position, player.transform.position) <= attackTriggerDistance && !isAttacking)
            {
                isAttacking = true;
                StartCoroutine(TriggerAttackAnimation());
            }
           else if (Vector3.Distance (transform.position, player.transform.position) > attackTriggerDistance && isAttacking)
            {
                isAttacking = false;
                // Leaving stops the attack animation immediately, with no delay.
                monsterPlantAnimator.SetBool (IsAttacking, isAttacking);
            }

            // The hint is requested every frame while the monster is alive and the player holds a
            // ShelterKnifeBetter.
            if (!IsDead && Player.Me.ActiveMovable is ShelterKnifeBetter)
            {
                Game.Input.LeftClick.ShowUIHint ("shelter_remove_plant_monster");
            }
        }

        /// <summary>
        /// Writes isAttacking as it stands after the delay, so if the player left in the meantime
        /// the animator stays off.
        /// </summary>
        private IEnumerator TriggerAttackAnimation ()
        {
            float delay = Random.Range (minAnimationSoundDelay, maxAnimationSoundDelay);
            yield return new WaitForSeconds (delay);
            monsterPlantAnimator.SetBool (IsAttacking, isAttacking);
        }

        public void ProcessMonsterDeath ()
        {
            IsDead = true;
            MasterAudio.PlaySound3DAtVector3AndForget(deathSound, transform.position, delaySoundTime: deathSoundDelay);
            monsterPlantAnimator.SetBool (Dead, true);
            liveMonsterPlantCollider.enabled = false;
            deadMonsterColliders.SetActive (true);
        }

        public void PlayHissingSound (float animationEventValue)
        {
            MasterAudio.PlaySound3DAtTransform (hissingSound, transform, delaySoundTime: hissingSoundDelay);
        }

        public void ApplySaveData (bool isDead)
        {
            IsDead = isDead;

            // A false flag changes nothing, leaving the live setup from OnEnable in place.
            if (IsDead)
            {
                monsterPlantAnimator.SetBool (Dead, true);
                liveMonsterPlantCollider.enabled = false;
                deadMonsterColliders.SetActive (true);
            }
        }
    }
}
