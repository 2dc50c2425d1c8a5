/*
 * Declares a service that holds environment scene data, reports the current one and raises an
 * event with its type when the environment changes.
 */
using System;
using Initialization;

namespace Shelter.EnvironmentScene {

    public interface IEnvironmentSceneService : IInitializable {
        
        event Action<EnvironmentSceneType> EnvironmentChanged;
        
        EnvironmentSceneData CurrentEnvironmentSceneData { get; }
        
        void AddEnvironment(EnvironmentSceneData environmentSceneData);
        void UpdateEnvironment();
        void RemoveEnvironment(EnvironmentSceneData environmentSceneData);
    }
}
