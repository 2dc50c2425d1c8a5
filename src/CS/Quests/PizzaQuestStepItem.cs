/*
 * Quest step item whose description is rebuilt from localized text with sprites filled in, on
 * every language change.
 */
namespace CS.Quests
{
    public class PizzaQuestStepItem : QuestStepItem
    {
		public override void ReloadDescription(string language)
		{
			// The language argument is not used; the text is fetched by DescriptionID alone.
			SetDescriptionText(LocalizationHelpers.GetTextFilledWithSprites(Localization.Get(DescriptionID)));
		}

		protected override void Awake()
		{
			base.Awake();

			Localization.OnLanguageChange += ReloadDescription;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			Localization.OnLanguageChange -= ReloadDescription;
		}
	}
}
