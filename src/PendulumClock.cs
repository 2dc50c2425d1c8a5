/*
 * Turns two hand transforms toward the current system time about their local Z axis. Start calls
 * Refresh with its default step of 1, which snaps both hands straight to their targets. A
 * coroutine then calls Refresh about every 0.05 seconds with the frame time, easing each hand
 * toward its target rotation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PendulumClock : MonoBehaviour
{
    [SerializeField, Header("Elements")]
    Transform minutes;
    [SerializeField]
    Transform hours;

    void Start()
    {
        // モデルの初期化
        Refresh();
        // 時刻更新処理開始
        StartCoroutine(ClockUpdate());
    }

    /// <summary>
    /// 時計の時刻更新処理
    /// </summary>
    IEnumerator ClockUpdate()
    {
        WaitForSeconds waiter = new WaitForSeconds(0.05f);

        while (true)
        {
            // Time.deltaTime is the last frame's duration, not the 0.05 second wait, so the lerp
            // fraction is small and each hand closes in over several updates.
            Refresh(Time.deltaTime);

            yield return waiter;
        }
    }

    /// <summary>
    /// 時計の時刻を更新
    /// </summary>
    void Refresh(float deltaTime = 1f)
    {
        // 現在時刻を習得
        DateTime now = DateTime.Now;
        // 時刻・分を計算
        float h = now.Hour + (now.Minute / 60f);
        float m = now.Minute + (now.Second / 60f);
        // 針に計算結果を適用
        hours.localRotation = Quaternion.Lerp(hours.localRotation, Quaternion.Euler(0, 0, (h / 24f) * 360f), deltaTime);
        minutes.localRotation = Quaternion.Lerp(minutes.localRotation, Quaternion.Euler(0, 0, (m / 60f) * 360f), deltaTime);
    }
}
