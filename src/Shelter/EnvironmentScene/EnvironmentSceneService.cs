/*
 * Tracks the registered environment scenes and shows the one whose bounds hold the player, hiding
 * the rest; an Indoor environment is the default. Environment scenes add and remove themselves.
 * Initialize hooks day end, scene load completion and the player teleporters found at that time,
 * and Deinitialize unhooks the same handlers. Teleports run in two steps: before the jump, the
 * destination's textures are asked for full resolution. After it, the previous environment's
 * textures are dropped to a low mip level and the environment switch is queued. The switch waits
 * until scenes finish loading, then one frame more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using LanleTix;

namespace Shelter.EnvironmentScene
{
    public sealed class EnvironmentSceneService : IEnvironmentSceneService, Initialization.IInitializable
    {
        /// <summary>
        /// Mip level 0 is a texture's full resolution and higher levels are smaller, so MIN asks
        /// for the sharpest textures and MAX for low-resolution ones.
        /// </summary>
        private const int MIN_MIP_MAPS_LEVEL = 0;
        private const int MAX_MIP_MAPS_LEVEL = 12;

        public event Action<EnvironmentSceneType> EnvironmentChanged;

        public bool Initialized { get; private set; }
        public EnvironmentSceneData CurrentEnvironmentSceneData { get; private set; }

        private readonly List<EnvironmentSceneData> environmentDataCollection = new List<EnvironmentSceneData>();
        private List<PlayerTeleport> playerTeleports = new List<PlayerTeleport>();

        public void Initialize(Action initialized)
        {
            Game.CurrentShelterGameService.DayFlow.DayEnded += UpdateEnvironmentAndMipmaps;
            Singleton<GameManager>.Me.OnLoadSceneComplete += UpdateEnvironmentAndMipmaps;

            // Only teleporters present now are hooked, and Deinitialize unhooks this same list.
            playerTeleports = Game.KitchenServices.ObjectContainer.GetObjects<PlayerTeleport>(false);

            foreach (var playerTeleport in playerTeleports)
            {
                playerTeleport.Teleporting += PlayerTeleportOnTeleporting;
                playerTeleport.Teleported += PlayerTeleportOnTeleported;
            }
            
            //Needed because on initialize it doesn't happen.
            UpdateEnvironment();
            
            Initialized = true; //This service is always initialized.
            
            initialized?.Invoke();
        }
        
        /// <summary>
        ///     This handles when the player will be teleported and the textures need to load before the teleportation happens.
        /// </summary>
        /// <param name="newPosition">The telepport destination</param>
        private void PlayerTeleportOnTeleporting(Vector3 newPosition)
        {
            //First we check which environment the player will be in.

            var predictedEnvironment = GetPredictEnvironment(newPosition);
            if (predictedEnvironment != null)
            {
                // A null ignore list requests every destination texture at full resolution ahead
                // of the Teleported step.
                predictedEnvironment.SceneMipMapsController.RequestMipMapLevel(MIN_MIP_MAPS_LEVEL, null);
            }
        }

        /// <summary>
        ///     This handles if the player has teleported from one environment to another. It will set the mipmaps level to usual.
        /// </summary>
        /// <param name="newPosition">The telepport destination</param>
        private void PlayerTeleportOnTeleported(Vector3 newPosition)
        {
            //First we check which environment the player will be in.

            var predictedEnvironment = GetPredictEnvironment(newPosition);
            // CurrentEnvironmentSceneData still refers to the environment the player left, because
            // UpdateEnvironment applies the switch later. Textures the destination also uses are
            // passed as the ignore list so they keep their full-resolution request. Example: if
            // both scenes share a floor texture, only the old scene's other textures go to level
            // 12.
            if (CurrentEnvironmentSceneData != null && predictedEnvironment != null)
            {
                CurrentEnvironmentSceneData.SceneMipMapsController.RequestMipMapLevel(MAX_MIP_MAPS_LEVEL, predictedEnvironment.SceneMipMapsController.Textures);
            }
            else if (CurrentEnvironmentSceneData != null)
            {
                // Outside every known bounds, all of the old environment's textures are lowered.
                CurrentEnvironmentSceneData.SceneMipMapsController.RequestMipMapLevel(MAX_MIP_MAPS_LEVEL, null);
            }

            UpdateEnvironment();
        }
        
        public void Deinitialize()
        {
            Game.CurrentShelterGameService.DayFlow.DayEnded -= UpdateEnvironmentAndMipmaps;
            Singleton<GameManager>.Me.OnLoadSceneComplete -= UpdateEnvironmentAndMipmaps;

            foreach (var playerTeleport in playerTeleports)
            {
                playerTeleport.Teleporting -= PlayerTeleportOnTeleporting;
                playerTeleport.Teleported -= PlayerTeleportOnTeleported;
            }
            
            playerTeleports.Clear();
            
            Initialized = false;
        }

        //Methods...
        
        private EnvironmentSceneData GetPredictEnvironment(Vector3 newPosition)
        {
            // The first environment in registration order whose bounds contain the point wins;
            // null means the point lies outside all of them.
            foreach (var sceneData in environmentDataCollection)
            {
                if (sceneData.EnvironmentSceneBounds.Bounds.Contains(newPosition))
                {
                    return sceneData;
                }
            }

            return null;
        }

        private void UpdateEnvironmentAndMipmaps()
        {
            // Runs both teleport steps with the player's current position as the destination.
            // Textures of the environment around the player are requested at full resolution, and
            // the previously current environment's other textures are lowered.
            PlayerTeleportOnTeleporting(Player.Me.transform.position);
            
            PlayerTeleportOnTeleported(Player.Me.transform.position);
            
            UpdateEnvironment();
        }
        
        public void AddEnvironment(EnvironmentSceneData environmentSceneData)
        {
            if (environmentDataCollection is null)
            {
                return;
            }
            
            // Duplicates are skipped, so an environment is never tested or hidden twice per pass.
            if (environmentDataCollection.Contains(environmentSceneData) == false)
            {
                environmentDataCollection.Add(environmentSceneData);
            }
        }
        
        /// <summary>
        ///     Waits until all scenes have been added to the collection and no scene is loading, then updates the environment on the next frame.
        /// </summary>
        public void UpdateEnvironment()
        {
            // Waits until the loaded scene count is at least one more than the number of
            // registered environments (for example 4 scenes for 3 environments) and no scene load
            // is running. It then waits one more frame before choosing.
            Game.Coroutines.StartWaitForPredicate(
                () => SceneManager.sceneCount >= environmentDataCollection.Count + 1 &&
                      !Game.SceneLoader.IsLoadingScene,
                () =>
                {
                    Game.Coroutines.StartWaitForNextFrame(() =>
                    {
                        // Indoor is the fallback when no bounds hold the player. When several do,
                        // the loop keeps the last match, unlike GetPredictEnvironment, which
                        // returns the first.
                        var environmentSceneType = EnvironmentSceneType.Indoor;
                
                        foreach (var environmentSceneData in environmentDataCollection)
                        {
                            if (environmentSceneData.EnvironmentSceneBounds.Bounds.Contains(Player.Me.transform.position))
                            {
                                environmentSceneType = environmentSceneData.SceneType;
                            }
                        }
                
                        SetEnvironment(environmentSceneType);
                    });
                }, 0f);
        }

        private void SetEnvironment(EnvironmentSceneType environmentSceneType)
        {
            // The first registered environment with the chosen type is used; if none has it,
            // nothing changes, CurrentEnvironmentSceneData included.
            var currentEnvironmentSceneData =
                environmentDataCollection.Find((value) => value.SceneType == environmentSceneType);
            if (currentEnvironmentSceneData != null)
            {
                CurrentEnvironmentSceneData = currentEnvironmentSceneData;
                
                var remainingEnvironments = environmentDataCollection.Where(data => data != currentEnvironmentSceneData);
                
                foreach (var sceneData in remainingEnvironments)
                {
                    // The other environments are hidden before the event fires, and the chosen one
                    // is shown only after listeners have run.
                    sceneData.SceneDisabler.Disable();
                    sceneData.SceneDeactivator.Deactivate();
                }
            
                EnvironmentChanged?.Invoke(currentEnvironmentSceneData.SceneType);
            
                currentEnvironmentSceneData.SceneDisabler.Enable();
                currentEnvironmentSceneData.SceneDeactivator.Activate();
            
                // EnvironmentSceneName has to match a loaded scene's name for this lookup to find
                // the scene to make active.
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(currentEnvironmentSceneData.EnvironmentSceneName));
            }
        }

        public void RemoveEnvironment(EnvironmentSceneData environmentSceneData)
        {
            if (environmentDataCollection is null)
            {
                return;
            }
            
            if (environmentDataCollection.Contains(environmentSceneData))
            {
                environmentDataCollection.Remove(environmentSceneData);
            }
        }
    }
}
