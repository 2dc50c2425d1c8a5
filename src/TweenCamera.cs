/*
 * Debug tool that records camera poses and plays them back with DOTween. F10 records this object's
 * position and rotation with a 1 s duration. F11 plays the recording, F12 clears it, and OnGUI
 * offers save, load, a path toggle and per-entry duration sliders. Playback turns off player and
 * kitchen input and places Camera.main at the first pose, then tweens this object's transform
 * through the rest. OnComplete restores the input and the camera's parent, position and rotation.
 */
using System;
using System.Collections.Generic;
using CS;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class TweenCamera : MonoBehaviour {

    [Serializable]
    public class TweenSave {

        [SerializeField]
        public List<Vector3> points;
        [SerializeField]
        public List<Vector3> angles;
        [SerializeField]
        public List<float> times;
    }

    /// <summary>
    /// These three lists run in parallel. Entry i is one pose, and times[i] is the length of the
    /// segment that ends at that pose, so times[0] is unused by the segment loop.
    /// </summary>
    List<Vector3> points = new List<Vector3>();
    List<Vector3> angles = new List<Vector3>();
    List<float> times = new List<float>();
    /// <summary>
    /// Set from the GUI toggle. When true, positions follow a single CatmullRom path and only
    /// rotations stay split into segments.
    /// </summary>
    bool pathMove = false;
    bool showGUI = true;

	void Start () {
		
	}
	
	void Update () {
        if (Input.GetKeyDown(KeyCode.F10))
        {
            points.Add(transform.position);
            angles.Add(transform.rotation.eulerAngles);
            times.Add(1f);
        }
        // Needs at least one point; with exactly one, the sequence has no segments.
        if (Input.GetKeyDown(KeyCode.F11) && points.Count > 0)
        {
            Player.Me.enabled = false;
            Game.KitchenServices.KitchenInput.DisableClick();
            // The camera is unparented so that world poses can be set directly; the old parent and
            // pose are kept for OnComplete.
            var p = Camera.main.transform.parent;
            Camera.main.transform.parent = null;
            var startR = Camera.main.transform.rotation;
            var startP = Camera.main.transform.position;
            showGUI = false;
            
            Camera.main.transform.position = points[0];
            Camera.main.transform.rotation = Quaternion.Euler(angles[0]);

            var mySequence = DOTween.Sequence();
            // Move and rotate are inserted at 0 in a nested sequence so they run together, and
            // appending the nested sequences makes the segments run one after another. With times
            // [1, 2, 0.5], the segments last 2 s and 0.5 s, 2.5 s in all.
            for (int i = 1; i < points.Count; i++)
            {
                Sequence parralel = DOTween.Sequence();
                if (!pathMove)
                    parralel.Insert(0, transform.DOMove(points[i], times[i]).SetEase(Ease.Linear));
                parralel.Insert(0, transform.DORotate(angles[i], times[i]).SetEase(Ease.Linear));
                mySequence.Append(parralel);
            }

            if (pathMove)
            {
                // The path's duration equals the number of points, so 4 points give a 4 s path. On
                // each waypoint change, the path tween's timeScale is set to that waypoint's times
                // value.
                Tween pathTween = transform.DOPath(points.ToArray(), points.Count, PathType.CatmullRom);
                pathTween.OnWaypointChange((int ind) =>
                {
                    pathTween.timeScale = times[ind];
                });
                // Inserted at 0 so the path runs alongside the rotation segments.
                mySequence.Insert(0, pathTween);

            }

            mySequence.OnComplete(() =>
            {
                //enable all input and return camera as is
                Player.Me.enabled = true;
                Game.KitchenServices.KitchenInput.EnableClick();
                Camera.main.transform.parent = p;
                Camera.main.transform.position = startP;
                Camera.main.transform.rotation = startR;
                showGUI = true;
            });

        }
        if (Input.GetKeyDown(KeyCode.F12))
        {
            // Clears all three lists together so their indices stay aligned.
            points.Clear();
            angles.Clear();
            times.Clear();
        }
	}
    void Save()
    {
        // Stores the three lists as indented JSON under the key "cam", using the save manager's
        // serializer settings.
        Game.SaveLoadManager.SaveObjects("cam", JsonConvert.SerializeObject(new TweenSave { points = points, angles = angles, times = times }, Formatting.Indented, Game.SaveLoadManager.Settings));
    }

    void Load()
    {
        TweenSave tmp = Game.SaveLoadManager.Load<TweenSave>("cam");
        // A null result leaves the current lists unchanged; otherwise the loaded lists replace
        // them.
        if (tmp != null)
        {
            points = tmp.points;
            angles = tmp.angles;
            times = tmp.times;
        }
    }

    void OnGUI()
    {
        // Hidden while a playback runs and while no point is recorded, so Load is only reachable
        // after at least one point has been recorded.
        if (points.Count > 0 && showGUI)
        {
            GUILayout.BeginHorizontal();
            if (GUILayout.Button("Save [") || Input.GetKeyDown(KeyCode.LeftBracket))
            {
                Save();
            }
            if (GUILayout.Button("Load ]") || Input.GetKeyDown(KeyCode.RightBracket))
            {
                Load();
            }
            GUILayout.EndHorizontal();
            pathMove = GUILayout.Toggle(pathMove, "PathMove");
            for (int i = 0; i < times.Count; i++)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label(i.ToString(), GUILayout.Width(50));
                // Edits a duration in place, between 0 and 10, and shows it with two decimals.
                times[i] = GUILayout.HorizontalSlider(times[i], 0, 10, GUILayout.Width(100));
                GUILayout.Label(times[i].ToString("n2"), GUILayout.Width(50));
                GUILayout.EndHorizontal();
            }
        }
    }
}
