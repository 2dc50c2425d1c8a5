/*
 * Declares a scene-loading service that reports whether a load is running, exposes a handle with
 * progress and scene name, and raises SceneLoaded when a load finishes.
 */
using System;
using Initialization;
using UnityEngine.SceneManagement;

namespace Scenes {
    public interface ISceneLoader : IInitializable {
        
        event Action SceneLoaded;

        bool IsLoadingScene { get; }
        ISceneLoadHandle CurrentSceneLoadHandle { get; }

        void LoadScene(string sceneName, Action completed);
        void LoadScene(string sceneName, Action completed, LoadSceneMode loadSceneMode);
    }
    
    public interface ISceneLoadHandle {
        bool Completed { get; }
        float Progress { get; }
        string SceneName { get; }
    }

}
