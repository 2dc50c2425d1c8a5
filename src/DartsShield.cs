/*
 * A single darts board reached through the static Me, set in Awake. Buttons and panels call
 * StartGame and ChangeGame, and Hit applies a thrown dart's value to the score. Stage goes from
 * Idle to NotStarted through ChangeGame, to Started through StartGame, and to Ended through Win or
 * Loose. While no game has started, a coroutine scrolls a start message. The diod light turns red
 * for a second after each hit, and also while the player stands inside the trigger, where hits are
 * not counted. Mode, points, throws and whether a game is running are saved and restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;

using DG.Tweening;

using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.UI;

public class DartsShield : MonoBehaviour, IStarEventHandler, ISaveable
{
    public enum GameType
    {
        G_501,
        G_0_PLUS,
        BELLATIX,
        PreBELLATIX
    }

    public enum GameStage
    {
        Idle,
        NotStarted,
        Started,
        Ended
    }

    public class DartShieldSave : ISavePack
    {
        public int[] HighScore501 = new int[10];
        public int[] HighScore0 = new int[10];
        public int Score;
        public int Throws;
        public int IDMode;
        public bool GameStarted;

        /// <summary>
        /// StartGame runs first to set stage to Started and stop the scrolling text. The saved
        /// points, throws and mode then overwrite what it set.
        /// </summary>
        public void AfterLoad()
        {
            if(GameStarted)
            {
                DartsShield.Me.StartGame();
                DartsShield.Me.points = Score;
                DartsShield.Me.throws = Throws;
                DartsShield.Me.game = (GameType)IDMode;
                DartsShield.Me.RefreshSelectedMode();
                DartsShield.Me.RefreshText();
            }
        }
        public void BeforeSave(){}
		/// <summary>
		/// Returns false because there is no binary payload, and the out values are placeholders.
		/// </summary>
		public bool BinaryData(out int id, out byte[] data)
		{
            data = null;
            id = int.MinValue;
			return false;
		}

		public void DeserializeBinary(Dictionary<int, byte[]> data){}

	}

    public event System.Action OnStarEvent;

    public KnifeCounter BELLATIXCounter;

    public GameObject TestInformation;

    public Texture G501;

    public Texture G0;

    public GameObject Model;

    /// <summary>
    /// Angular sectors in signed degrees, each with a base score. CalculateHitValue matches the hit
    /// angle against them.
    /// </summary>
    [SerializeField] 
    private List<DartsAnglesToScore> anglesToScores = new List<DartsAnglesToScore>();

    /// <summary>
    /// Ring radii in world units, checked in order, so they must ascend. Index 0 is worth 50, index
    /// 1 is worth 25, index 3 triples, index 5 doubles and index 6 scores 0.
    /// </summary>
    [SerializeField] 
    private List<float> distancesFromCentre = new List<float>();

    [SerializeField] 
    private float SphereRadius = 0.01f;

    [SerializeField] 
    private Vector3 LastHit = Vector3.zero;

    public float AcceptedAngle = 30;

    private float sinleAreaAngle = 18f; 

    public static DartsShield Me;

    public int Points => points;

    public GameType game;
    public GameStage stage;

    private int points;

    public int throws;

    public bool gameActive;

    public Text mainText;

    public Text throwsText;

    /// <summary>
    /// ShowComunicat shows a window of ShowedTextLength characters of this text and shifts it one
    /// character every TimeToSlide seconds.
    /// </summary>
    public string StartComunicat = "    PRESS TO START    ";
    public float TimeToSlide = 0.3f;
    public int ShowedTextLength = 7;
    public Light diod;

    /// <summary>
    /// Seconds the diod stays red after a hit. Here it only affects the light colour.
    /// </summary>
    private float LockTime;

    public bool PlayerOnPlace;

    public bool SaveInDefaultSave => true;

    public int SavePriority => 313;

    [SerializeField] 
    private Transform dartsCentre;

    /// <summary>
    /// Makes the green colour come back once when LockTime runs out, rather than every frame.
    /// </summary>
    private bool LightChanged;

    private void Awake()
    {
        Me = this;
        stage = GameStage.Idle;
        Game.SaveLoadManager.RegisterToSave(this);
    }

    private void OnDestroy()
    {
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    private void Start()
    {
        throwsText.text = "";
        if(diod != null)
            diod.gameObject.SetActive(false);
        PlayerOnPlace = true;
        if(diod != null)
            diod.color = Color.green;
        RefreshSelectedMode();
        StartCoroutine(ShowComunicat());
    }

    private void RefreshSelectedMode()
    {
        // Every mode other than 0+, the BELLATIX modes included, shows the 501 texture.
        if(game == GameType.G_0_PLUS)
            Model.GetComponent<Renderer>().material.SetTexture("_EmissionMap", G0);
        else
            Model.GetComponent<Renderer>().material.SetTexture("_EmissionMap", G501);
    }

    IEnumerator ShowComunicat()
    {
        var firstLetterindex = 0;
        while (true)
        {
            var ShowedText = "";

            for (int i = 0; i < ShowedTextLength; i++)
            {
                // The modulo wraps the window around the text. For example, with "ABC" and a
                // window of 2, the steps show "AB", "BC", "CA" and so on. An empty StartComunicat
                // would make the modulo divide by zero.
                ShowedText += StartComunicat[(firstLetterindex + i) % StartComunicat.Length].ToString();
            }

            mainText.text = ShowedText;

            yield return new WaitForSeconds(TimeToSlide);

            firstLetterindex++;
        }
    }

    /// <summary>
    /// Toggles only between 501 and 0+. The BELLATIX modes are left unchanged here.
    /// </summary>
    public void ChangeGame()
    {
        // Changing mode abandons any game in progress. RefreshText then clears both displays.
        if(stage != GameStage.NotStarted)
            stage = GameStage.NotStarted;
        if(diod != null)
            diod.gameObject.SetActive(false);
        switch (game)
        {
            case GameType.G_501:
                game = GameType.G_0_PLUS;
                break;
            case GameType.G_0_PLUS:
                game = GameType.G_501;
                break;
            default:
                break;
        }
        RefreshSelectedMode();
        RefreshText();
    }

    public void StartGame()
    {
        if(diod != null)
            diod.gameObject.SetActive(true);
        // Stops the scrolling message so it no longer overwrites the score display.
        StopAllCoroutines();
        // Starting values per mode: 0+ is 0 points with 2 throws, 501 is 501 with 30, BELLATIX is
        // 0 with 5, and PreBELLATIX is 0 with 2.
        switch (game)
        {
            case GameType.G_0_PLUS:
                points = 0;
                throws = 2;
                break;
            case GameType.G_501:
                points = 501;
                throws = 30;
                break;
            case GameType.BELLATIX:
                points = 0;
                throws = 5;
                break;
            case GameType.PreBELLATIX:
                points = 0;
                throws = 2;
                break;
            default:
                break;
        }
        if(BELLATIXCounter != null)
        {
            BELLATIXCounter.Set(throws);
        }
        stage = GameStage.Started;
        RefreshText();
    }

    private void Update()
    {
        if (LockTime > 0)
        {
            LockTime -= Time.deltaTime;
            if (diod != null)
                diod.color = Color.red;
            LightChanged = true;
        }
        else
        {
            if (LightChanged)
            {
                LightChanged = false;
                // After the lock ends, the light turns green only if the player is in place.
                // Otherwise the red set by the trigger stays.
                if(PlayerOnPlace)
                    if (diod != null)
                        diod.color = Color.green;
            }
        }
    }

    public void Hit(int p, Vector3 offset, GameObject actualKnife)
    {
        // The dart is moved by the offset before any check, so it is placed even when the throw
        // doesn't count.
        actualKnife.transform.position += offset;
        if(!PlayerOnPlace)
        {
            return;
        }
        if (stage != GameStage.Started)
            return;
        // A hit worth 25 or 50 fires the star event and starts slow motion on that dart.
        if (p == 25 || p == 50)
        {
             OnStarEvent?.Invoke();
            GetComponent<DartsShieldSlowMontion>().StartSlowMontion(actualKnife);
        }
        LockTime = 1;
        throws--;
        if (BELLATIXCounter != null)
        {
            BELLATIXCounter.Set(throws);
        }
        switch (game)
        {
            case GameType.G_0_PLUS:
            case GameType.BELLATIX:
                points += p;
                break;
            // 501 counts down. Exactly 0 wins and going below 0 loses. Example: with 20 left, a
            // hit of 20 calls Win, while a hit of 40 leaves -20 and calls Loose.
            case GameType.G_501:
                points -= p;
                if (points == 0)
                {
                    Win();
                }
                else if (points < 0)
                {
                    Loose();
                }
                break;
            default:
                break;
        }

        // When throws run out, PreBELLATIX moves on to BELLATIX with fresh throws, and BELLATIX opens the end
        // screen.
        if (throws == 0)
        {
            // In 501 and 0+, running out of throws ends the game through Loose, which shows "END"
            // for 0+. If Win or Loose already ended it, Loose returns early.
            if (game != GameType.BELLATIX && game != GameType.PreBELLATIX)
            {
                Loose();
            }
            else if (game == GameType.PreBELLATIX)
            {
                game = GameType.BELLATIX;
                // StartGame gives BELLATIX 5 fresh throws and 0 points.
                StartGame();
                foreach (var dart in BELLATIX.DartsGameMenager.Me.TestDarts)
                {
                    Destroy(dart);
                }
                TestInformation.SetActive(false);
            }
            else
            {
                BELLATIX.DartsGameMenager.Me.OpenEndScreen();
            }
        }
        // Once stage is Ended this changes nothing, so the WIN or LOOSE text stays on screen.
        RefreshText();
    }

    private void Win()
    {
        // Win only acts when gameActive is set. Otherwise stage stays Started.
        if (!gameActive)
            return;
        stage = GameStage.Ended;
        mainText.DOText("WIN!", 0.5f , true);
    }

    private void Loose()
    {
        if (stage != GameStage.Started)
            return;
        stage = GameStage.Ended;
        mainText.DOText(game == GameType.G_501 ? "LOOSE" : "END", 0.5f, true);
    }

    private void RefreshText()
    {
        // Idle and Ended leave the displays as they are.
        if (stage == GameStage.Started)
        {
            mainText.DOText(points.ToString(), 0.5f, true);
            throwsText.DOText(throws.ToString(), 0.5f, true);
        }
        else if (stage == GameStage.NotStarted)
        {
            mainText.text = "";
            throwsText.text = "";
        }
    }
    
    /// <summary>
    /// Returns -1 when the hit lies beyond every ring, and 50 or 25 for the two inner rings.
    /// Otherwise it returns the sector score times the ring's multiplier, or 0. Example with radii
    /// 0.01, 0.02, 0.1, 0.11, 0.17, 0.18 and 0.2: a hit 0.105 from the centre first fits index 3,
    /// so it scores triple. A hit at 0.19 fits index 6 and scores 0.
    /// </summary>
    public int CalculateHitValue(Vector3 hitPosition)
    {
        LastHit = hitPosition;

        // The distance from the board centre in world units, despite the variable's name.
        var angle = Vector3.Distance(hitPosition, dartsCentre.position);

        var multiplier = 1;

        var distanceDetected = false;

        for (int i = 0; i < distancesFromCentre.Count; i++)
        {
            if(angle < distancesFromCentre[i])
            {
                distanceDetected = true;

                if(i == 0)
                {
                    return 50;
                }
                else if (i == 1)
                {
                    return 25;
                }
                else if (i == 3)
                {
                    multiplier = 3;
                    break;
                }
                else if (i == 5)
                {
                    multiplier = 2;
                    break;
                }
                else if (i == 6)
                {
                    multiplier = 0;
                    break;
                }
                else
                {
                    break;
                }
            }
        }

        if (distanceDetected)
        {
            if (multiplier == 0)
                return 0;
            
            // The signed angle, from -180 to 180, between the board's up axis and the hit
            // direction, measured around the board's back axis.
            var angleSigned = Vector3.SignedAngle(hitPosition - dartsCentre.position, this.transform.up, -transform.forward);
            
            Debug.Log(angleSigned);
            
            // A sector matches when the angle lies strictly between min and max in either order.
            // An angle exactly on a boundary matches no sector and scores 0.
            var anglesToScore = anglesToScores.FirstOrDefault(d => d.min < angleSigned && d.max > angleSigned || d.min > angleSigned && d.max < angleSigned);

            if(anglesToScore!=null)
            {
                return anglesToScore.score * multiplier;
            }
            return 0;
        }

        return -1;
    }


    /// <summary>
    /// Draws each ring radius as a sphere above the board's position on world Y, and the last hit
    /// in red and blue.
    /// </summary>
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;

        for (int i = 0; i < distancesFromCentre.Count; i++)
        {
            var pos = transform.position;
            pos.y += distancesFromCentre[i];

            Gizmos.DrawSphere(pos, SphereRadius);
        }

        Gizmos.color = Color.red;
        Gizmos.DrawSphere(LastHit, SphereRadius * 4);

        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(LastHit, SphereRadius);
    }


    [Serializable]
    public class DartsAnglesToScore
    {
        public int min;
        public int max;
        public int score;
    }

    private void OnTriggerEnter(Collider other)
    {
        // While the player is inside this trigger, PlayerOnPlace is false and Hit ignores throws.
        if (other.tag == "Player")
        {
            PlayerOnPlace = false;
            if(diod != null)
                diod.color = Color.red;
        }
        
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag == "Player")
        {
            PlayerOnPlace = true;
            if(diod != null)
                diod.color = Color.green;
        }
    }

    public ISavePack SaveYourself()
    {
        var d = new DartShieldSave();
        d.IDMode = (int)game;
        d.Score = points;
        d.Throws = throws;
        if(stage == GameStage.Started)
        {
            d.GameStarted = true;
        }
        else
        {
            d.GameStarted = false;
        }
        return d;
    }
}
