/*
 * Names the three kinds of environment scene: indoor, outdoor and satellite.
 */
namespace Shelter.EnvironmentScene {
    
    public enum EnvironmentSceneType {
        Indoor, Outdoor, Satellite
    }
}
