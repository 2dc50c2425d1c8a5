/*
 * Base for tutorial trigger assets. A subclass subscribes to game events in Register; when one
 * fires, it plays a tutorial video and unsubscribes, so the trigger plays only once. The path
 * constants feed the subclasses' asset menu attributes.
 */
using UnityEngine;

namespace Sushi {
    public abstract class TriggerableEventBase : ScriptableObject {
        protected const string MENU_BASE_PATH = "Sushi/TutorialTriggers/";
        protected const string FILE_BASE_PATH = "Assets/DLC_Sushi/Data/TutorialTriggers/";
        
        [SerializeField]
        protected int tutorialId;
        [SerializeField]
        private TutorialTypes tutorialType;
        
        public abstract void Register();

        public abstract void Unregister();
        
        public int TutorialId => tutorialId;

        protected void OnEventRaised() {
            Game.CurrentSushiGameService.Tutorial.PlayTutorialVideo(TutorialId);
            Unregister();
        }

        protected void OnEventRaised(int correctActionTutorialId) {
            Game.CurrentSushiGameService.Tutorial.PlayTutorialVideo(correctActionTutorialId);
            Unregister();
        }
    }
}
