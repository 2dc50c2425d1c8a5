/*
 * Scene object for one diploma, shown only while its id is unlocked. On Awake it disables clicking
 * and registers with the progress manager once the scene has loaded, or right away if a game is
 * already running. When it is unlocked, it reports each linked quest to the achievements manager.
 */
namespace Pizza
{
    using Configuration;
    using UnityEngine;

    public class ProgressDiploma : Clickable
    {
        [SerializeField]
        private int id;
        [SerializeField]
        private PizzaQuest[] questsFromCategory;
        
        public int Id => id;
        
        public override void Awake()
        {
            CanBeClicked = false;
            ClickAllowed = false;
 
            if (GameManager.DuringGame)
                Me_OnLoadSceneComplete();
            else
                LanleTix.Singleton<GameManager>.Me.OnLoadSceneComplete += Me_OnLoadSceneComplete;
        }

        private void Me_OnLoadSceneComplete()
        {
            // Unsubscribes first so registration happens once, even when this is called directly
            // from Awake.
            LanleTix.Singleton<GameManager>.Me.OnLoadSceneComplete -= Me_OnLoadSceneComplete;
            Game.Services.GetService<PizzaService>().Progress.RegisterDiploma(this);
        }

        public void SetUnlocked(bool unlocked)
        {
            // Hiding deactivates the whole GameObject, not only its visuals.
            gameObject.SetActive(unlocked);

            if (unlocked && questsFromCategory != null && Game.Services.TryGetService<PizzaService>(out var pizzaService))
            {
                for (int i = 0; i < questsFromCategory.Length; i++)
                {
                    pizzaService.AchievementsManager.ProgressQuestsAchievements(questsFromCategory[i]);
                }
            }
        }
    }
}
