/*
 * A singleton component with an empty per-frame Update.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;

public class Screenshot:Singleton<Screenshot>{
    void Update() {
    }
}
