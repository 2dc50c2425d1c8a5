/*
 * Spins a set of transforms in repeating cycles of work and rest of random length. Speed eases up
 * or down over 2 seconds, with intro, outro and looping sounds. Each enabled fan registers in a
 * static list and with the save system. The save records its timing state under its id, and
 * AfterLoad finds the fan with that id and writes the values back.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;

public class FanController : MonoBehaviour, ISaveable {

    public static List<FanController> fans = new List<FanController>();

    public int id;
    public Space space = Space.Self;
    public Vector3 value;
    public float workTimeMin;
    public float workTimeMax;
    public float breakTimeMin;
    public float breakTimeMax;
    public List<Transform> rotateThis;
    public AudioSource introSound;
    public AudioSource outroSound;
    [SerializeField]
    string customWorkingSound;

    float workTime = 0f;
    float breakTime = 0f;
    /// <summary>
    /// Speed factor eased between 0 and 1, multiplying value every frame.
    /// </summary>
    float mult = 0f;
    bool working = false;
    float startTime = 0f;

    public bool SaveInDefaultSave {
        get { return true; }
    }
    public int SavePriority {
        get { return 308; }
    }

    private void Awake() {
        // Only enabled components register, while OnDestroy always unregisters.
        if (enabled) {
            fans.Add(this);
            Game.SaveLoadManager.RegisterToSave(this);
        }
    }

    void OnDestroy() {
        fans.Remove(this);
        Game.SaveLoadManager.UnregisterFromSave(this);
    }

    private void Start() {
        startTime = Time.time;
    }

    void Update() {
        Check();
        foreach (var t in rotateThis) {
            t.Rotate(value * Time.deltaTime * mult, space);
        }
    }

    void Check() {
        // startTime marks the start of the current phase. Example: a workTime of 6 started at 10 s
        // ends after 16 s, then a break length is drawn and speed eases down.
        if(working && Time.time > startTime + workTime) {
            startTime = Time.time;
            breakTime = Random.Range(breakTimeMin, breakTimeMax);
            working = false;
            DOTween.To((x) => { mult = x; }, 1, 0, 2);
            if (outroSound != null) {
                outroSound.Play();
            }
            MasterAudio.StopAllSoundsOfTransform(transform);
        }
        // A fan starts not working with a zero break, so it begins its first work phase once time
        // has passed Start.
        if (!working && Time.time > startTime + breakTime) {
            startTime = Time.time;
            workTime = Random.Range(workTimeMin, workTimeMax);
            working = true;
            DOTween.To((x) => { mult = x; }, 0, 1, 2);
            if (introSound != null) {
                introSound.Play();
            }
            if (!string.IsNullOrEmpty(customWorkingSound)) {
                MasterAudio.PlaySound3DAtTransform(customWorkingSound, transform);
            }
        }
    }

    public ISavePack SaveYourself() {
        return new FanControllerSave() {
            id = id,
            mult = mult,
            startTime = startTime,
            workTime = workTime,
            breakTime = breakTime,
            working = working,
        };
    }

    public class FanControllerSave : ISavePack {
        public int id;
        public float workTime;
        public float breakTime;
        public float startTime;
        public float mult;
        public bool working;

        public void AfterLoad() {
            // Find returns the first match, so only the first fan with this id receives the
            // values.
            var fanController = FanController.fans.Find(ff => ff.id == this.id);
            if (fanController != null) {
                fanController.workTime = workTime;
                fanController.breakTime = breakTime;
                fanController.startTime = startTime;
                fanController.mult = mult;
                fanController.working = working;
            }
            else {
                Debug.LogError("LOAD: Missing FanController " + this.id);
            }
        }

        public void BeforeSave() {
        }

        /// <summary>
        /// There is no binary payload: outputs are empty and false is returned.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data) {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data) {
        }
    }
}
