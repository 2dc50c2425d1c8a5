/*
 * Builds a quest line from several localization keys joined in order, filling up to four
 * placeholders with the localized target names in orange. It subscribes to controller changes in
 * Awake and removes the subscription in OnDestroy. The text is then rebuilt whenever the input
 * controller type changes, as well as on language changes.
 */
using Rewired;
using System.Text;
using LanleTix;

namespace CS.Quests
{
    public class QIStandard : QuestItem
    {
        string[] textIds;
        string[] targetIds;

        /// <summary>
        /// Each text key gets the same targets. targetIds may be empty, in which case placeholders
        /// stay as they are.
        /// </summary>
        public void Init(string[] textIds, params string[] targetIds)
        {
            this.textIds = textIds;
            this.targetIds = targetIds;
            Init();
        }

        protected override void Awake()
        {
            base.Awake();

            Game.Input.OnControllerChanged += OnControllerChanged;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Game.Input.OnControllerChanged -= OnControllerChanged;
        }

        protected override void ReloadDescription(string lang)
        {
            StringBuilder builder = new StringBuilder();
            foreach (string textId in textIds)
            {
                string translation = Localization.Get(textId);
                // Turns {0} to {3} into [A] to [D], so keys written in either placeholder style
                // are filled the same way.
                translation = translation.Replace("{0}", "[A]").Replace("{1}", "[B]").Replace("{2}", "[C]").Replace("{3}", "[D]");
                // Fills only as many placeholders as there are targets. For example, "Put {0} in
                // {1}" with targets "product_1" and "container_2" becomes "Put [A] in [B]" and
                // then has both names filled in. A fifth or later target is never used.
                if (targetIds.Length > 0)
                {
                    translation = translation.Replace("[A]", Localization.Get(targetIds[0]).FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]));
                }
                if (targetIds.Length > 1)
                {
                    translation = translation.Replace("[B]", Localization.Get(targetIds[1]).FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]));
                }
                if (targetIds.Length > 2)
                {
                    translation = translation.Replace("[C]", Localization.Get(targetIds[2]).FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]));
                }
                if (targetIds.Length > 3)
                {
                    translation = translation.Replace("[D]", Localization.Get(targetIds[3]).FormatColor(RecipesComponentData.RecipeDescription.Colors[RecipesComponentData.TextColor.Orange]));
                }
                builder.Append(translation);
            }
            // The completion suffix is added once, after all the joined texts.
            builder.Append(Done ? CompleteState() : "");
            string quest = builder.ToString();
            base.ReloadDescription(quest);
        }

        void OnControllerChanged(ControllerType type)
        {
            ReloadDescription(Localization.language);
        }
    }
}
