/*
 * Scene singleton that starts cooking-school lessons and returns to the menu when one ends.
 * StartLesson stores the lesson ID in a static field and asks GameManager to load the kitchen in
 * cook-school or sandbox mode. The load callback then instantiates the matching class, hooks up
 * the analytics and completion handlers, and begins it. When the class finishes, the manager
 * reports an achievement and waits for open windows to close. It then clears CurrentClass and
 * opens the main menu on the cooking-school screen.
 */
namespace CS.CookingSchool
{
    using System;
    using System.Collections;
    using System.Linq;
    using CS.GUI;
    using UnityEngine;
    using LanleTix;
    
    public class CookSchoolManager : MonoBehaviour
    {
        public static CookSchoolManager Me { get; private set; }
        [SerializeField] CookSchoolClass[] classes;
        public CookSchoolClass[] AvailableClasses => classes;
        public CookSchoolClass CurrentClass { get; private set; }
        /// <summary>
        /// True only while a manager exists and a class is running; Unity's bool check also treats
        /// destroyed objects as absent.
        /// </summary>
        public static bool Active => Me && Me.CurrentClass;
        
        /// <summary>
        /// Static because StartLesson is static, and the ID must last through the scene load until
        /// ContinueStartingLessonAfterLoad reads it.
        /// </summary>
        static int lessonToLoad;

        void Awake()
        {
            // Each Awake overwrites Me, so the most recently awakened manager is the one used.
            Me = this;
        }

        public CookSchoolClass GetClass(int lessonId)
        {
            // Returns null when no class has the given ID.
            return classes.FirstOrDefault(x => x.id == lessonId);
        }

        public static void StartLesson(int lessonId)
        {
            lessonToLoad = lessonId;
            // IDs below 100 start cook-school mode and 100 or more start the sandbox; for example,
            // 5 calls StartCookSchool and 120 calls StartBaseSandbox.
            if (lessonId < 100)
            {
                GameManager.Me.StartCookSchool("BaseKitchen", ContinueStartingLessonAfterLoad);
            }
            else
            {
                GameManager.Me.StartBaseSandbox("BaseKitchen", ContinueStartingLessonAfterLoad);
            }
        }
        
        static void ContinueStartingLessonAfterLoad()
        {
            var newClass = Instantiate(Me.GetClass(lessonToLoad));
            Me.CurrentClass = newClass;
            // OnStart is hooked before Begin(0) so that the start event reaches analytics.
            newClass.OnStart += Singleton<AnalyticsManager>.Me.OnStartCookSchool;
            newClass.Begin(0);
            newClass.OnFinished += Me.OnClassFinished;
            newClass.OnFinished += Singleton<AnalyticsManager>.Me.OnFinishedCookSchool;
            Debug.Log("Lesson will finalize loading now: " + Me.CurrentClass.id);
        }

        void OnClassFinished(CookSchoolClass finished)
        {
            Debug.Log($"<size=24><b>CLASS FINISHED IN MANAGER</b></size>");
            
            Singleton<AchievementsManager>.Me.ExecuteEvent(AchievementsManager.Action.CookSchool, finished);
            // The coroutine runs on the class instance, so it stops if that object is destroyed or
            // disabled.
            CurrentClass.StartCoroutine(CloseAfterTime());
        }

        IEnumerator CloseAfterTime()
        {
            // After 1.5 s the loop polls every half second plus a frame; do-while makes it run at
            // least once, so even with no window open the wait is about 2 s.
            yield return new WaitForSeconds(1.5f);
            
            do
            {
                yield return null;
                yield return new WaitForSeconds(0.5f);
            }while (GUIGenericWindow.AnyWindowActive);
            
            // Clearing CurrentClass before the menu opens makes Active report false from here on.
            CurrentClass = null;
            GameManager.Me.OpenMainMenu(() =>
            {
                GUIMenu.Me.GameModesUI.CookSchool();
                GUIMenu.Me.MainMenuUI.Hide();
            });
        }
    }
}
