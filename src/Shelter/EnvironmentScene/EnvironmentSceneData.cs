/*
 * Registers each environment scene with the shelter's environment scene service while it exists.
 * It also exposes the serialized pieces the service drives: the scene type used to pick an
 * environment, the bounds tested against player positions, the renderer disabler, the child
 * deactivator, the mip map controller, and the name passed to SetActiveScene.
 */
using UnityEngine;
using LanleTix;

namespace Shelter.EnvironmentScene
{
	public class EnvironmentSceneData : MonoBehaviour
	{
		public EnvironmentSceneType SceneType => environmentSceneType;
		public EnvironmentSceneDisabler SceneDisabler => environmentSceneDisabler;
		public EnvironmentSceneDeactivator SceneDeactivator => environmentSceneDeactivator;
		public EnvironmentSceneBounds EnvironmentSceneBounds => environmentSceneBounds;
		public EnvironmentSceneMipMapsController SceneMipMapsController => environmentSceneMipMapsController;
		public string EnvironmentSceneName => environmentSceneName;
		
		
		[SerializeField]
		private EnvironmentSceneType environmentSceneType;

		[SerializeField]
		private EnvironmentSceneDisabler environmentSceneDisabler;

		[SerializeField]
		private EnvironmentSceneDeactivator environmentSceneDeactivator;
		
		[SerializeField]
		private EnvironmentSceneBounds environmentSceneBounds;
		
		[SerializeField]
		private EnvironmentSceneMipMapsController environmentSceneMipMapsController;

		[SerializeField]
		private string environmentSceneName;
		
		//MonoBehaviour...
		
		private void Start()
		{
			Game.CurrentShelterGameService.EnvironmentSceneService.AddEnvironment(this);
		}
		
		private void OnDestroy()
		{
			// Unregistering keeps a destroyed scene out of the service's bounds checks and its
			// show/hide loop.
			Game.CurrentShelterGameService.EnvironmentSceneService.RemoveEnvironment(this);
		}
	}
}
