using Initialization;

/// <summary> Kitchen modules generaly </summary>
public interface IKitchenService : IInitializable
{
	/// <summary>
	/// Lifecycle hooks, called in order: scene loaded, then shown, then leaving.
	/// </summary>
	void HandleLeavingKitchenGame();

	void HandleKitchenSceneLoaded();

	/// <summary> Execute when scene is ready so all mvables are in game </summary>
	void HandleKitchenSceneShown();
}
