/*
 * Shows a scene object only while its configured story item is unlocked in the current game's
 * lore. The check runs again on each story item unlock and after each scene load.
 */
namespace Shelter.Lore
{
    using Configuration;
    using UnityEngine;
    using LanleTix;

    public class StoryItemStaticPresentation : MonoBehaviour
    {
        [SerializeField]
        private StoryItem storyItemType;

        protected virtual void Awake()
        {
            if (Game.CurrentShelterGameService?.Lore != null)
            {
                Game.CurrentShelterGameService.Lore.StoryItemUnlocked += this.HandleOnStoryItemUnlocked;
            }

            Singleton<GameManager>.Me.OnLoadSceneComplete += this.UpdateState;

            // The subscriptions are made in Awake rather than OnEnable, so they stay in place
            // after UpdateState deactivates the object and can switch it back on later.
            this.UpdateState();
        }

        protected virtual void OnDestroy()
        {
            if (Game.CurrentShelterGameService?.Lore != null)
            {
                Game.CurrentShelterGameService.Lore.StoryItemUnlocked -= this.HandleOnStoryItemUnlocked;
            }

            Singleton<GameManager>.Me.OnLoadSceneComplete -= this.UpdateState;
        }

        private void HandleOnStoryItemUnlocked(StoryItem storyItem)
        {
            this.UpdateState();
        }

        private void UpdateState()
        {
            this.gameObject.SetActive(Game.CurrentShelterGameService?.Lore?.IsStoryItemUnlocked(this.storyItemType) ?? false);
        }
    }
}
