/*
 * Finds every non-abstract type in its own assembly that implements ISushiAchievementTracker and
 * creates one instance of each through its parameterless constructor. It then drives their Init
 * and Deinit calls as an IInitializable. The tracker list is filled on Initialize and emptied on
 * Deinitialize, so a later Initialize builds fresh tracker instances.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Initialization;

namespace Sushi.Achievements
{
	public class SushiAchievements : IInitializable
	{
		public bool Initialized { get; private set; }

		private List<ISushiAchievementTracker> achievementTrackers = new List<ISushiAchievementTracker>();
		
		public void Initialize(Action initialized)
		{
			this.AssertNotInitialized();

			CreateAchievementTrackers();
			achievementTrackers.ForEach(x => x.Init());

			Initialized = true;
			initialized?.Invoke();
		}

		public void Deinitialize()
		{
			this.AssertInitialized();

			achievementTrackers.ForEach(x => x.Deinit());
			achievementTrackers.Clear();

			Initialized = false;
		}

		private void CreateAchievementTrackers()
		{
			Type baseType = typeof(ISushiAchievementTracker);
			Assembly assembly = GetType().Assembly;
			Type[] assemblyTypes = assembly.GetTypes();
			foreach (Type type in assemblyTypes)
			{
				// IsAbstract also skips interfaces, including ISushiAchievementTracker itself.
				if (!baseType.IsAssignableFrom(type) || type.IsAbstract)
				{
					continue;
				}

				achievementTrackers.Add((ISushiAchievementTracker)Activator.CreateInstance(type));
			}
		}
	}
}
