/*
 * Tracks one scene load by name. Completion and progress come from the async operation once it is
 * assigned, and read false and 0 before then.
 */
using UnityEngine;

namespace Scenes
{
	public class SceneLoadHandle : ISceneLoadHandle
	{
		public bool Completed => LoadOperation?.isDone ?? false;
		public float Progress => LoadOperation?.progress ?? 0;
		public string SceneName { get; private set; }
		public AsyncOperation LoadOperation { get; private set; }

		public SceneLoadHandle(string sceneName)
		{
			SceneName = sceneName;
		}

		public void AssignLoadOperation(AsyncOperation loadOperation)
		{
			LoadOperation = loadOperation;
		}
	}
}
