/*
 * Guard and deferral helpers for IInitializable. The two asserts throw AssertionFailedException,
 * naming the object's type, when its state is the wrong one. PerformWhenInitialized runs the
 * action at once if the object is ready; otherwise it hands a predicate on Initialized to a Game
 * coroutine.
 */
namespace Initialization
{
	public static class IInitializableExtensions
	{
		public static void AssertNotInitialized(this IInitializable initializable)
		{
			if (initializable.Initialized)
			{
				throw new AssertionFailedException($"Object of type {initializable.GetType().FullName} is initialized!");
			}
		}

		public static void AssertInitialized(this IInitializable initializable)
		{
			if (!initializable.Initialized)
			{
				throw new AssertionFailedException($"Object of type {initializable.GetType().FullName} is not initialized!");
			}
		}

		public static void PerformWhenInitialized(this IInitializable initializable, System.Action action)
		{
			if (initializable.Initialized)
			{
				action.Invoke();
			}
			else
			{
				Game.Coroutines.StartWaitForPredicate(() => initializable.Initialized, action);
			}
		}
	}
}
