using System;
using System.Linq;
using CS.GUI;
using UnityEngine;


#if UNITY_EDITOR
using UnityEditor;
#endif

namespace CS.CookingSchool
{

    /// <summary>
    /// Represents cooking school class
    /// </summary>
    public class CookSchoolClass : MonoBehaviour
    {
        public int id;
        protected CookSchoolTask[] tasks;

        public int CurrentTaskIndex;
        public Action<CookSchoolClass> OnFinished;
        public CookSchoolTask CurrentTask { get; protected set; }

        public Action<int> OnStart;


        protected void Awake()
        {
            tasks = GetComponentsInChildren<CookSchoolTask>(true);
            timelyCheck = TaskFinishCheck();
        }

        protected void Update()
        {
            if (Time.unscaledTime > nextCheckTime && timelyCheck.MoveNext() && timelyCheck.Current is float)
            {
                nextCheckTime = Time.unscaledTime + (float)timelyCheck.Current;
            }
        }

        protected System.Collections.IEnumerator timelyCheck;
        protected float nextCheckTime;

        System.Collections.IEnumerator TaskFinishCheck()
        {

            while (true)
            {
                if (CurrentTask && CurrentTask.IsFinished())
                {
                    CurrentTask.Finale();
                    while (GUIKitchen.Me.intercom.HighestPriorityInCurrentQueue >= 0)
                    {
                        yield return null;
                    }
                    Debug.Log("Task completed: " + (CurrentTask ? CurrentTask.name : "null"));
                    Next();
                    // logging
                    if (CurrentTask)
                    {
                        Debug.Log("Task started: " + CurrentTask.name);
                    }

                }
                yield return 0.1f;
            }
        }

        public void Begin(int startTaskIndex = 0)
        {
            CurrentTaskIndex = startTaskIndex;
            gameObject.SetActive(true);
            foreach (var task in tasks)
            {
                task.gameObject.SetActive(false);
            }


            if (startTaskIndex < tasks.Length)
            {
                Debug.Log("Lesson started from selected part");
                BeginTask(tasks[startTaskIndex]);

                OnStart?.Invoke(id);

                CookSchoolRemoveObject c = GetComponent<CookSchoolRemoveObject>();
                if (c != null)
                    c.Apply();
            }
            else
            {
                Debug.LogError($"Cannot start lesson at task {startTaskIndex}, lesson has only {tasks.Length} tasks.");
                CurrentTaskIndex = 0;
                if (tasks.Length != 0)
                {
                    BeginTask(tasks[0]);
                }
                OnStart?.Invoke(id);
            }
        }

        protected System.Collections.IEnumerator _begin()
        {

            gameObject.SetActive(true);
            foreach (var task in tasks)
            {
                task.gameObject.SetActive(false);
            }
            yield return null;
            yield return null;
            if (tasks.Length != 0)
            {
                BeginTask(tasks[0]);
            }
        }

        protected virtual void BeginTask(CookSchoolTask task)
        {
            if (CurrentTask != null)
            {
                CurrentTask.gameObject.SetActive(false);
            }

            CurrentTask = task;
            if (CurrentTask != null)
            {
                CurrentTask.gameObject.SetActive(true);
                CurrentTask.Begin();
            }
        }

        protected void Next()
        {
            CurrentTaskIndex += 1;
            if (CurrentTaskIndex < tasks.Length)
            {
                BeginTask(tasks[CurrentTaskIndex]);
            }
            else
            {
                Finish();
            }

        }

        protected void Finish()
        {
            BeginTask(null);

            Debug.Log("<size=24><i>CLASS FINISHED</i></size>");
            OnFinished?.Invoke(this);
        }

        public virtual bool Finished
        {
            get
            {
                return CurrentTaskIndex >= tasks.Length;
            }
        }
    }
}
