/*
 * Runs a darts minigame and keeps its score list. StartGame locks and hides the cursor, sets the
 * shield to the PreBELLATIX game type and flags a reload, so the next Update spawns knife 0. After
 * that, each release of the throw button starts the Reload coroutine. It waits a second, waits out
 * any slow motion, then spawns a random knife. Every spawned knife is created at
 * NewKnifeSpawnPoint and given a left click at once. Scores live in the static `score` object,
 * which SaveLoadData writes to and reads from Game.dat as JSON.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using LanleTix;

namespace BELLATIX
{
    /// <summary>
    /// JsonUtility serializes these public fields for each entry in the saved list.
    /// </summary>
    [System.Serializable]
    public class Person
    {
        public string nick;
        public string name;
        public string surname;
        public int number;
        public string email;
        public int score;
    }

    [System.Serializable]
    public class DartsScoreSave
    {
        public List<Person> list;
    }

    class SaveLoadData
    {
        /// <summary>
        /// Overwrites Game.dat under persistentDataPath with the whole static score object each
        /// time.
        /// </summary>
        public static void Save()
        {
            File.WriteAllText(Application.persistentDataPath + "/Game.dat", JsonUtility.ToJson(DartsGameMenager.score));
        }

        /// <summary>
        /// If Game.dat is missing, the current score object is kept; otherwise it is replaced with
        /// a newly deserialized object.
        /// </summary>
        public static void Load()
        {
            if (File.Exists(Application.persistentDataPath + "/Game.dat"))
            {
                DartsGameMenager.score = JsonUtility.FromJson<DartsScoreSave>(File.ReadAllText(Application.persistentDataPath + "/Game.dat"));
            }
        }
    }

    public class DartsGameMenager : MonoBehaviour
    {
        [HideInInspector]
        public bool GameStarted;
        public GameObject StartCamera;
        public GameObject EndScreen;
        public GameObject[] InMenu;
        public DartsShield dartsShield;
        /// <summary>
        /// Set in Awake, so it points at whichever manager woke most recently.
        /// </summary>
        public static DartsGameMenager Me;
        /// <summary>
        /// Static, so SaveLoadData reads and replaces it without an instance.
        /// </summary>
        public static DartsScoreSave score = new DartsScoreSave();
        public GameObject[] Knifes;
        public Transform NewKnifeSpawnPoint;
        public bool KnifeInHand;
        private bool ShouldReload;
        public List<GameObject> TestDarts = new List<GameObject>();
        /// <summary>
        /// Both delays are in seconds and are passed to WaitForSeconds.
        /// </summary>
        private float timeBetweenLastThrowAndEndScreen = 1;
        private float timeBetweenThrowAndReload = 1;

        private void Awake()
        {
            Me = this;
            // Each Awake resets the list to empty, so entries loaded before this point are
            // discarded unless Load runs again afterwards.
            score.list = new List<Person>();
        }
        private void Start()
        {
            Game.KitchenServices.KitchenInput.CursorLocked = false;
            Game.KitchenServices.KitchenInput.CursorVisible = true;
        }
        private bool underReloading = false;

        private void Update()
        {
            if (GameStarted)
            {
                // One-shot flag: GetKnife clears it, so only the first frame after StartGame
                // spawns knife 0.
                if (ShouldReload)
                {
                    GetKnife(0);
                }

                // The underReloading guard allows only one pending Reload; releases during the
                // wait are ignored.
                if (Game.Input.Throw.GetButtonUp(false) && !underReloading)
                {
                    StartCoroutine(Reload());
                }
            }
        }

        public void StartGame()
        {
            Game.KitchenServices.KitchenInput.CursorLocked = true;
            Game.KitchenServices.KitchenInput.CursorVisible = false;

            GameStarted = true;
            StartCamera.SetActive(false);
            ShouldReload = true;
            // Only PreBELLATIX games record spawned knives in TestDarts; GetKnife checks this, so
            // it must be set before the first reload in Update.
            DartsShield.Me.game = DartsShield.GameType.PreBELLATIX;
            DartsShield.Me.StartGame();
            Singleton<Hintorial>.Me.raisingEnabled = false;
        }

        public void GetKnife(int which)
        {
            ShouldReload = false;
            var knife = Instantiate(Knifes[which], NewKnifeSpawnPoint.position, NewKnifeSpawnPoint.rotation);
            var knifeBetter = knife.GetComponent<KnifeBetter>();
            // PreBELLATIX is the type StartGame sets, so in that mode every spawned knife is
            // recorded here.
            if (DartsShield.Me.game == DartsShield.GameType.PreBELLATIX)
            {
                TestDarts.Add(knife);
            }
            ((IClickable)knifeBetter).OnLeftClick();
        }

        public void OpenEndScreen()
        {
            StartCoroutine(StartEndScreen());
        }

        IEnumerator StartEndScreen()
        {
            yield return new WaitForSeconds(timeBetweenLastThrowAndEndScreen);
            // Points are read only after the delay, so a score from the last throw that lands
            // during the wait is included.
            EndDartsScreen.Me.OpenScoreScreen(DartsShield.Me.Points);
        }

        IEnumerator Reload()
        {
            underReloading = true;
            yield return new WaitForSeconds(timeBetweenThrowAndReload);
            // Polls once per frame for as long as the slow-motion flag stays set, so no knife
            // appears during slow motion.
            while (DartsShieldSlowMontion.isInSlowMotion)
            {
                yield return new WaitForEndOfFrame();
            }
            // The integer Random.Range excludes its upper bound, so with 3 knives the index is 0,
            // 1 or 2.
            GetKnife(Random.Range(0, Knifes.Length));
            underReloading = false;
        }
    }
}
