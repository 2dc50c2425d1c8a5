/*
 * Loads each asset bundle whose name contains "configuration" and gathers the IConfigurationNode
 * assets inside into one shared node collection, from which the configuration subsystems are
 * built. Initialization runs in stages linked by callbacks: the bundle load, then subsystem
 * construction, then the asset bundle configuration, then a queue holding the common configuration
 * and whichever DLC configurations are available. Initialized is set, and the caller's callback is
 * invoked, only after that queue completes.
 */
using AssetBundles;
using Initialization;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Configuration
{
    public class Configurations : IInitializable
    {
        private const string CONFIGURATION_ASSET_BUNDLES_GROUP_NAME = "configuration";
        public bool Initialized { get; private set; }
        public bool IsEditor { get; private set; }
        public ConfigurationNodesCollection ConfigurationNodesCollection { get; private set; }

        public AssetBundlesConfiguration AssetBundles { get; private set; }
        public CommonConfiguration Common { get; private set; }
        public Baking.BakingConfiguration Baking { get; private set; }
        public Pizza.PizzaConfiguration Pizza { get; private set; }
        public Shelter.ShelterConfiguration Shelter { get; private set; }
        public Sushi.SushiConfiguration Sushi { get; private set; }
        public MenuSelectionSettingsConfiguration MenuSelectionSettings { get; private set; }

        private Action InitializedCallbackToInvoke { get; set; }
        private IAssetBundlesService AssetBundlesService { get; }

        public Configurations(IAssetBundlesService assetBundlesService, bool isEditor)
        {
            this.AssetBundlesService = assetBundlesService;
            this.IsEditor = isEditor;
        }
        public void Initialize(Action initialized)
        {
            // Stored because completion is reported two callbacks later, from
            // HandleAssetBundlesOnInitialized.
            this.InitializedCallbackToInvoke = initialized;
            this.AssetBundlesService.LoadAssetBundles(this.GetConfigurationAssetBundleNames(), this.HandleAllConfigurationsAssetBundlesLoaded);
        }

        public void Deinitialize()
        {
            this.Initialized = false;
        }

        private void HandleAllConfigurationsAssetBundlesLoaded()
        {
            // The collection is assigned before AssetBundles.Initialize runs below, and that
            // initializer reads its nodes through
            // Game.Configurations.ConfigurationNodesCollection.
            this.ConfigurationNodesCollection = new ConfigurationNodesCollection(this.GetAllConfigurationNodes());

            this.Common = new CommonConfiguration(this.ConfigurationNodesCollection);
            this.Baking = new Baking.BakingConfiguration(this.ConfigurationNodesCollection);
            this.Pizza = new Pizza.PizzaConfiguration(this.ConfigurationNodesCollection);
            this.Shelter = new Shelter.ShelterConfiguration(this.ConfigurationNodesCollection);
            this.Sushi = new Sushi.SushiConfiguration(this.ConfigurationNodesCollection);
            this.MenuSelectionSettings = new MenuSelectionSettingsConfiguration(this.ConfigurationNodesCollection);
            // AssetBundlesConfiguration takes no node collection and starts its own bundle load;
            // its completion continues the sequence in HandleAssetBundlesOnInitialized.
            this.AssetBundles = new AssetBundlesConfiguration();
            this.AssetBundles.Initialize(this.HandleAssetBundlesOnInitialized);
        }

        private List<IConfigurationNode> GetAllConfigurationNodes()
        {
            var configurationNodes = new List<IConfigurationNode>();

            foreach (string assetBundleName in this.GetConfigurationAssetBundleNames())
            {
                // Every asset in a bundle is loaded and assets that are not IConfigurationNode are
                // dropped. The resulting node order follows bundle order first, then asset order
                // within each bundle.
                var assets = this.AssetBundlesService.LoadAllAssets<UnityEngine.Object>(assetBundleName);

                for (int i = 0; i < assets.Count; i++)
                {
                    IConfigurationNode configurationNode = assets[i] as IConfigurationNode;

                    if (configurationNode != null)
                    {
                        configurationNodes.Add(configurationNode);
                    }
                }
            }

            return configurationNodes;
        }

        private void HandleAssetBundlesOnInitialized()
        {
            // The common configuration is always queued first, and the DLC configurations follow
            // in a fixed order.
            InitializationQueue initializationQueue = new InitializationQueue();
            initializationQueue.Add(this.Common);

            bool isPurchased;

            // In the editor the purchase check is skipped. Otherwise the non-short-circuit & still
            // calls IsDlcPurchased before isPurchased is read, so a DLC is queued only when the
            // call returns true and also reports the DLC as purchased.
            if (this.IsEditor || BC.GamingPlatforms.GamingPlatformManager.InAppPurchases.IsDlcPurchased(DLCService.BAKING_DLC_NAME, out isPurchased) & isPurchased)
            {
                initializationQueue.Add(this.Baking);
            }

            if (this.IsEditor || BC.GamingPlatforms.GamingPlatformManager.InAppPurchases.IsDlcPurchased(DLCService.PIZZA_DLC_NAME, out isPurchased) & isPurchased)
            {
                initializationQueue.Add(this.Pizza);
            }

            if (this.IsEditor || BC.GamingPlatforms.GamingPlatformManager.InAppPurchases.IsDlcPurchased(DLCService.SHELTER_DLC_NAME, out isPurchased) & isPurchased)
            {
                initializationQueue.Add(this.Shelter);
            }

            if (this.IsEditor || BC.GamingPlatforms.GamingPlatformManager.InAppPurchases.IsDlcPurchased(DLCService.SUSHI_DLC_NAME, out isPurchased) & isPurchased)
            {
                initializationQueue.Add(this.Sushi);
            }

            initializationQueue.InitializeAll(() =>
            {
                this.Initialized = true;
                this.InitializedCallbackToInvoke?.Invoke();
            });
        }

        private List<string> GetConfigurationAssetBundleNames()
        {
            // The match is a case-sensitive substring test, so "kitchen_configuration" is included
            // but "Configuration_main" is not.
            return this.AssetBundlesService.GetAllAssetBundleNames().
                                Where(assetBundleName => assetBundleName.Contains(CONFIGURATION_ASSET_BUNDLES_GROUP_NAME)).
                                    ToList<string>();
        }
    }
}
