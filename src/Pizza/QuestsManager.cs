/*
 * Tracks pizza quests: which are active, which are completed, and per-category progress counts
 * that map to tiers through the pizza quest configuration. Base quests run one at a time in id
 * order. Once none remain, one quest each is picked for Quality, Quantity and Speed, drawn at
 * random from the current tier, with a challenge quest as the fallback. Quests report completion
 * through the CompleteQuest callback given at activation, which records progress, raises events
 * and picks the next quest. State is saved and restored through the nested QuestsManagerSave pack,
 * which calls SetFromSave after loading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanleTix;

namespace Pizza
{
	public class QuestsManager : ISaveable
	{
		public event Action<PizzaQuest> QuestActivated;
		public event Action<PizzaQuest> QuestDeactivated;
		public event Action<PizzaQuest> QuestCompleted;
		public event Action<PizzaQuestCategory, int> QuestCategoryTierChanged;
		public event Action<bool> QuestsActiveChanged;
		public event Action<PizzaQuest> QuestRerolled;

		public int QuestsCompletedDailyCounter { get; private set; }
		public PizzaQuest LastCompletedQuest { get; private set; }
		public bool SaveInDefaultSave => false;
		public int SavePriority => 0;

		private List<PizzaQuest> quests;
		private List<int> activeQuests;
		private List<int> completedQuests;
		/// <summary>
		/// Ids that were active when quests were switched off; they are reactivated when quests are
		/// switched back on.
		/// </summary>
		private List<int> cachedActiveQuests;
		private Dictionary<PizzaQuestCategory, int> questsProgress = new Dictionary<PizzaQuestCategory, int>();
		public bool QuestsActive { get; private set; } = true;

		/// <summary>
		/// Each quest asset is cloned with Instantiate, so runtime state changes the copies and not
		/// the source assets. The lists are reset before the manager registers for saving and picks
		/// the first Base quest.
		/// </summary>
		public void Initialize(List<PizzaQuest> quests)
		{
			this.quests = new List<PizzaQuest>();
			foreach (PizzaQuest quest in quests)
			{
				this.quests.Add(UnityEngine.Object.Instantiate(quest));
			}

			activeQuests = new List<int>();
			completedQuests = new List<int>();
			cachedActiveQuests = new List<int>();
			questsProgress = new Dictionary<PizzaQuestCategory, int>();

			Game.SaveLoadManager.RegisterToSave(this);

			if (!completedQuests.Contains(0))
			{
				PickNextQuestForCategory(PizzaQuestCategory.Base, -1);
			}
		}

		public void SetQuestsActive(bool state)
		{
			if (state && !QuestsActive)
			{
				QuestsActive = state;
				foreach (int id in cachedActiveQuests)
				{
					ActivateQuest(id);
				}
				QuestsActiveChanged?.Invoke(QuestsActive);
			}
			else if (!state && QuestsActive)
			{
				QuestsActive = state;
				// A snapshot copy is required because DeactivateQuest removes ids from
				// activeQuests, so iterating that list directly would change it during
				// enumeration. Calling this with the current state does nothing.
				cachedActiveQuests = new List<int>(activeQuests);
				foreach (int id in cachedActiveQuests)
				{
					DeactivateQuest(id);
				}
				QuestsActiveChanged?.Invoke(QuestsActive);
			}
		}

		public void Deinitialize()
		{
			Game.SaveLoadManager.UnregisterFromSave(this);
			// ToList makes a copy for the same reason, since DeactivateQuest removes ids from
			// activeQuests.
			foreach (int id in activeQuests.ToList())
			{
				DeactivateQuest(id);
			}
		}

		public ISavePack SaveYourself()
		{
			return new QuestsManagerSave().Set(this);
		}

		public void ResetDailyCounter()
		{
			QuestsCompletedDailyCounter = 0;
		}

		private PizzaQuest GetQuest(int id)
		{
			return quests.FirstOrDefault(q => q.Id == id);
		}

		public PizzaQuest GetActiveQuest(PizzaQuestCategory category)
		{
			return GetActiveQuests().FirstOrDefault(q => q.Category == category);
		}

		public List<PizzaQuest> GetActiveQuests()
		{
			return quests.Where(q => activeQuests.Contains(q.Id)).ToList();
		}

		public int GetQuestCategoryProgress(PizzaQuestCategory category)
		{
			if (questsProgress.TryGetValue(category, out int progress))
			{
				return progress;
			}

			// Reading an unknown category stores a zero entry as a side effect.
			questsProgress.Add(category, 0);
			return 0;
		}

		public int GetQuestCategoryProgressInTier(PizzaQuestCategory category)
		{
			// Progress within the current tier: for example, 7 completed quests with 3 per tier
			// gives 1.
			return GetQuestCategoryProgress(category) % Game.Configurations.Pizza.Quests.Constants.GetCompletedQuestsPerTier(category);
		}

		private void IncrementQuestCategoryProgress(PizzaQuestCategory category)
		{
			if (questsProgress.ContainsKey(category))
			{
				questsProgress[category]++;
			}
			else
			{
				questsProgress.Add(category, 1);
			}
		}

		public int GetQuestCategoryTier(PizzaQuestCategory category)
		{
			return Game.Configurations.Pizza.Quests.GetQuestCategoryTier(category, GetQuestCategoryProgress(category));
		}

		private PizzaQuest ActivateQuest(int id)
		{
			return ActivateQuest(GetQuest(id));
		}

		private PizzaQuest ActivateQuest(PizzaQuest quest)
		{
			// Null, already active and completed quests are skipped and null is returned, which
			// callers read as nothing picked. The quest receives CompleteQuest as its completion
			// callback.
			if (quest != null && !activeQuests.Contains(quest.Id) && !completedQuests.Contains(quest.Id))
			{
				quest.Activate(CompleteQuest, true);
				activeQuests.Add(quest.Id);
				QuestActivated?.Invoke(quest);
				return quest;
			}

			return null;
		}

		private void DeactivateQuest(int id)
		{
			DeactivateQuest(GetQuest(id));
		}

		private void DeactivateQuest(PizzaQuest quest)
		{
			if (quest != null && activeQuests.Contains(quest.Id) && !completedQuests.Contains(quest.Id))
			{
				quest.Deactivate();
				activeQuests.Remove(quest.Id);
				QuestDeactivated?.Invoke(quest);
			}
		}

		private void CompleteQuest(int id)
		{
			CompleteQuestInternal(GetQuest(id), false);
		}

		private void CompleteQuest(PizzaQuest quest)
		{
			CompleteQuestInternal(quest, false);
		}

		public void RerollQuest(PizzaQuestCategory category)
		{
			// Rerolling needs the perk to be present and usable.
			if (SkillSystem.TryGetPerkStatic<RerollQuestPizzaPerk>(out var perk))
			{
				PizzaQuest quest = GetActiveQuest(category);
				if (perk.CanBeUse)
				{
					CompleteQuestInternal(quest, true);
					// The perk is spent only when the quest was replaced.
					if (GetActiveQuest(category) != quest)
					{
						perk.Use();
					}
				}
			}
		}

		/// <summary>
		/// A reroll skips progress, the completed list and the daily counter; it only deactivates
		/// the quest and picks another of the same category, excluding that quest's id.
		/// </summary>
		private void CompleteQuestInternal(PizzaQuest quest, bool reroll)
		{
			if (quest != null && !completedQuests.Contains(quest.Id))
			{
				DeactivateQuest(quest);
				if (!reroll)
				{
					// The tier is read before and after the increment so the tier-changed event
					// fires only when this completion crosses a tier boundary.
					int currentTier = GetQuestCategoryTier(quest.Category);
					IncrementQuestCategoryProgress(quest.Category);
					int finalTier = GetQuestCategoryTier(quest.Category);
					if (finalTier != currentTier)
					{
						QuestCategoryTierChanged?.Invoke(quest.Category, finalTier);
					}
					completedQuests.Add(quest.Id);
					QuestsCompletedDailyCounter++;
					QuestCompleted?.Invoke(quest);
					LastCompletedQuest = quest;
					Game.KitchenServices.MobileNotifications.Notify<GUI.PhoneUI.QuestsView>();
				}

				PizzaQuest nextQuest = PickNextQuestForCategory(quest.Category, reroll ? quest.Id : -1);

				// If a reroll finds no replacement outside Base, the old quest is reactivated so
				// the category is not left empty, and RerollQuest then leaves the perk unspent.
				if (nextQuest == null && reroll && quest.Category != PizzaQuestCategory.Base)
				{
					ActivateQuest(quest);
				}

				if (nextQuest != null && reroll)
				{
					QuestRerolled?.Invoke(nextQuest);
				}

				// When the Base chain has no next quest, the other three categories are opened.
				if (nextQuest == null && quest.Category == PizzaQuestCategory.Base)
				{
					PickNextQuestForCategory(PizzaQuestCategory.Quality);
					PickNextQuestForCategory(PizzaQuestCategory.Quantity);
					PickNextQuestForCategory(PizzaQuestCategory.Speed);
				}
			}
		}

		private PizzaQuest PickNextQuestForCategory(PizzaQuestCategory category, int exceptThis = -1)
		{
			// Base quests are taken in ascending id order, starting after the highest completed id
			// across all categories, not only Base.
			if (category == PizzaQuestCategory.Base)
			{
				if (completedQuests.Count > 0)
				{
					return ActivateQuest(quests.Where(c => c.Category == category)
						.OrderBy(q => q.Id).Where(q => q.Id > completedQuests.Max()).FirstOrDefault());
				}
				else
				{
					return ActivateQuest(quests.Where(c => c.Category == category)
						.OrderBy(q => q.Id).FirstOrDefault());
				}
			}

			int tier = GetQuestCategoryTier(category);

			// Other categories draw a random, uncompleted, non-challenge quest of the current
			// tier, skipping exceptThis. If that activates nothing, a random uncompleted challenge
			// quest is tried instead.
			PizzaQuest quest = ActivateQuest(quests
				.Where(c => c.Id != exceptThis && c.Category == category && c.Tier == tier &&
				            !c.Challenge && !completedQuests.Contains(c.Id))
				.RandomElement());

			if (quest == null)
			{
				quest = ActivateQuest(quests
					.Where(c => c.Id != exceptThis && c.Category == category && c.Challenge &&
					            !completedQuests.Contains(c.Id))
					.RandomElement());
			}

			return quest;
		}

		public bool IsCategoryCompleted(PizzaQuestCategory category)
		{
			// Base counts as done when every Base quest is completed, which also holds when there
			// are none; other categories need only one completed challenge quest.
			if (category == PizzaQuestCategory.Base)
			{
				return quests
					.Where(c => c.Category == category)
					.All(q => completedQuests.Contains(q.Id));
			}

			return quests
				.Where(c => c.Category == category)
				.Any(q => q.Challenge && completedQuests.Contains(q.Id));
		}

		public bool IsAllCategoriesCompleted()
		{
			bool result = true;
			foreach (PizzaQuestCategory category in Enum.GetValues(typeof(PizzaQuestCategory)))
			{
				if (category == PizzaQuestCategory.Invalid)
				{
					continue;
				}

				result &= IsCategoryCompleted(category);
			}

			return result;
		}

		private List<PizzaQuestSave> GetQuestsSaves()
		{
			return quests.Select(q => q.Save()).ToList();
		}

		private void SetFromSave(
			List<int> activeQuests,
			List<int> cachedActiveQuests,
			List<int> completedQuests,
			List<PizzaQuestSave> questSaves,
			Dictionary<PizzaQuestCategory, int> questsProgress,
			int counter,
			bool questsActive)
		{
			QuestsActive = questsActive;
			this.activeQuests = activeQuests;
			this.cachedActiveQuests = cachedActiveQuests;
			this.completedQuests = completedQuests;
			this.questsProgress = questsProgress;
			QuestsCompletedDailyCounter = counter;

			foreach (var q in quests)
			{
				var questSave = questSaves.FirstOrDefault(s => s.questId == q.Id);

				if (q.Active)
				{
					q.Deactivate();
				}

				if (questSave != null)
				{
					q.Load(questSave);
				}
			}

			// The saved active ids are already in activeQuests, so their quests are activated
			// directly, bypassing ActivateQuest's guard and its QuestActivated event.
			foreach (int id in activeQuests)
			{
				PizzaQuest quest = GetQuest(id);
				if (quest != null)
				{
					quest.Activate(CompleteQuest, false);
				}
			}

			// A Base quest is picked only while quests are switched on; ActivateQuest ignores one
			// that is already active.
			if (QuestsActive && !completedQuests.Contains(0))
			{
				PickNextQuestForCategory(PizzaQuestCategory.Base);
			}
		}

		public class QuestsManagerSave : ISavePack
		{
			public List<int> activeQuests = new List<int>();
			public List<int> cachedActiveQuests = new List<int>();
			public List<int> completedQuests = new List<int>();
			public List<PizzaQuestSave> questSaves = new List<PizzaQuestSave>();
			public Dictionary<PizzaQuestCategory, int> questsProgress = new Dictionary<PizzaQuestCategory, int>();
			public int dailyCounter = 0;
			public bool questsActive = true;

			public void AfterLoad()
			{
				// The state is applied only when a pizza service with a quests manager is present.
				if (Game.Services.TryGetService(out PizzaService service))
				{
					service.QuestsManager?.SetFromSave(activeQuests, cachedActiveQuests, completedQuests, questSaves,
						questsProgress, dailyCounter, questsActive);
				}
			}

			public void BeforeSave()
			{ }

			public bool BinaryData(out int id, out byte[] data)
			{
				id = Int32.MinValue;
				data = null;
				return false;
			}

			public void DeserializeBinary(Dictionary<int, byte[]> data)
			{ }

			public ISavePack Set(QuestsManager questManager)
			{
				// The pack shares the manager's list and dictionary instances rather than copying
				// them; only the quest saves are built fresh.
				activeQuests = questManager.activeQuests;
				cachedActiveQuests = questManager.cachedActiveQuests;
				completedQuests = questManager.completedQuests;
				questsProgress = questManager.questsProgress;
				questSaves = questManager.GetQuestsSaves();
				dailyCounter = questManager.QuestsCompletedDailyCounter;
				questsActive = questManager.QuestsActive;
				return this;
			}
		}
	}
}
