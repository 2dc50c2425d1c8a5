/*
 * Plays a slow-motion replay of a thrown knife. Time scale is halved and a dedicated camera
 * follows the knife. The knife is pulled one unit toward the player, then slid back while it
 * spins. When the replay ends, or any key is pressed, the knife is put back at its recorded hit
 * pose and time scale is restored. The static flag is shared by every instance and marks that a
 * replay is running.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DartsShieldSlowMontion : MonoBehaviour {
    public GameObject Player;
    public GameObject SlowMoCamera;
    public float rotateMultipler = 4f;
    public float rotateOffset = -360f;

    Vector3 lastHitPosition;
    Quaternion lastHitRotation;
    GameObject lastThrowedKnife;
    public static bool isInSlowMotion = false;
    float orginalScale = 0f;

    public void StartSlowMontion(GameObject k) {
        StartCoroutine(StartSlowMontionIE(k));
    }
    IEnumerator StartSlowMontionIE(GameObject k) {
        isInSlowMotion = true;
        lastThrowedKnife = k;
        // Saved here and put back by EndOfSlowMotion, unless the game is paused by then.
        orginalScale = Time.timeScale;
        Time.timeScale = 0.5f;
        SlowMoCamera.GetComponent<DartsShieldCamera>().Target = k;
        SlowMoCamera.SetActive(true);
        Vector3 dir = Player.transform.position - transform.position;
        dir = dir.normalized;
        lastHitPosition = k.transform.position;
        lastHitRotation = k.transform.rotation;
        k.transform.position += dir;
        // The spin is built on this component's rotation, not on the knife's own rotation.
        var startRotation = transform.rotation.eulerAngles;
        
        float distance = 0f;
        float flytime = 0f;
        // The knife moves back half of dir per second, so the 2 second cap returns it to its hit
        // position after the one-unit offset. When dir.x is 0.5 or less, the condition fails at
        // once and the loop is skipped.
        while (distance < dir.x - 0.5f && flytime < 2f) {
            distance += dir.x * Time.deltaTime / 7f;
            flytime += Time.deltaTime;
            k.transform.position -= dir * Time.deltaTime / 2f;
            // With the defaults, the X angle is -360 + (distance - 0.224) * 4, so it turns a
            // little as distance grows from 0.
            k.transform.rotation = Quaternion.Euler(startRotation + new Vector3(rotateOffset + (-0.224f + distance) * rotateMultipler, 0, 180));
            yield return new WaitForEndOfFrame();
        }
     
        yield return new WaitForSeconds(0.5f);
        lastThrowedKnife.transform.position = lastHitPosition;
        lastThrowedKnife.transform.rotation = lastHitRotation;
        StopAllCoroutines();
        EndOfSlowMotion();
    }

    private void EndOfSlowMotion() {
        // If the game was paused during the replay, the pause time scale is applied instead of the
        // saved one.
        if (GameManager.Paused) {
            LanleTix.Singleton<GameManager>.Me.PauseTimeScale();
        } else {
            Time.timeScale = orginalScale;
        }
        SlowMoCamera.SetActive(false);
        isInSlowMotion = false;
    }

    private void Update() {
        // Any key skips the replay and restores the knife exactly as the coroutine's end would.
        if (Input.anyKeyDown && isInSlowMotion) {
            lastThrowedKnife.transform.position = lastHitPosition;
            lastThrowedKnife.transform.rotation = lastHitRotation;
            StopAllCoroutines();
            EndOfSlowMotion();
        }
    }
}
