using System.Collections.Generic;
using System.Linq;
using Sushi.DishEvaluation;
using UnityEngine;

namespace Sushi
{
    /// <summary>
    /// Maps rice cooker and cutting machine error flags to cursor hints, and resolves names and
    /// icons for products, including battered ones.
    /// </summary>
    public static class SushiPresentationUtils
    {
        // Get a copy to prevent removal from the original collection. Getting the values is fast enough to not have
        // to hold the collection somewhere else.
        private static System.Array riceCookerErrors;
        private static System.Array cuttingMachineErrors;

        private static System.Array RiceCookerErrors
        {
            get
            {
                // The cache is filled again if it is null or empty, so the first access does the
                // Enum.GetValues call.
                if (riceCookerErrors == null || riceCookerErrors.Length == 0)
                {
                    riceCookerErrors = System.Enum.GetValues(typeof(RiceCookerError));
                }

                return riceCookerErrors;
            }
        }

        private static System.Array CuttingMachineErrors
        {
            get
            {
                if (cuttingMachineErrors == null || cuttingMachineErrors.Length == 0)
                {
                    cuttingMachineErrors = System.Enum.GetValues(typeof(CuttingMachineError));
                }

                return cuttingMachineErrors;
            }
        }

        private static readonly Dictionary<RiceCookerError, CustomCursor> RiceCookerCursors
            = new Dictionary<RiceCookerError, CustomCursor>
            {
                { RiceCookerError.None, CustomCursor.SwitchButton },
                { RiceCookerError.Working, CustomCursor.SushiMachineWorking },
                { RiceCookerError.Empty, CustomCursor.BlockPicking },
                { RiceCookerError.Locked, CustomCursor.BlockPicking }
            };

        private static readonly Dictionary<CuttingMachineError, CustomCursor> CuttingMachineCursors
            = new Dictionary<CuttingMachineError, CustomCursor>
            {
                { CuttingMachineError.None, CustomCursor.SwitchButton },
                { CuttingMachineError.Working, CustomCursor.SushiMachineWorking },
                { CuttingMachineError.Empty, CustomCursor.BlockPicking },
                { CuttingMachineError.NoContainer, CustomCursor.SushiCantPushButtonNoBemar },
                { CuttingMachineError.ContainerNotEmpty, CustomCursor.SushiCantPushButtonBemarNotEmpty },
                { CuttingMachineError.Locked, CustomCursor.BlockPicking },
            };

        /// Returns the CustomCursor associated to the appropriate error context for the given error.
        /// It will select the first flag values associated to a custom cursor.
        /// If not cursor is found, return the CustomCursor.None.
        public static CustomCursor GetCustomCursorForRiceCookerError(RiceCookerError error)
        {
            // The list holds every declared enum value, including any combined values.
            var sortable = new List<RiceCookerError>();
            foreach (var errorFlag in RiceCookerErrors)
            {
                sortable.Add((RiceCookerError)errorFlag);
            }

            // Start with the error that we use the most lately.
            // This allows our value that is being assigned to be completely matching.
            sortable = sortable.OrderByDescending(e => e).ToList();

            foreach (var errorFlag in sortable)
            {
                // Check if there is an error on the value.
                if (!error.HasFlag(errorFlag))
                {
                    continue;
                }

                if (RiceCookerCursors.TryGetValue(errorFlag, out var cursor))
                {
                    return cursor;
                }

                // A set flag with no mapped cursor ends the search, so lower flags are never
                // tried.
                break;
            }

            return CustomCursor.None;
        }

        /// Returns the CustomCursor associated to the appropriate error context for the given error.
        /// It will select the first flag values associated to a custom cursor.
        /// If not cursor is found, return the CustomCursor.None.
        public static CustomCursor GetCustomCursorForCuttingMachineError(CuttingMachineError error)
        {
            var sortable = new List<CuttingMachineError>();
            foreach (var errorFlag in CuttingMachineErrors)
            {
                sortable.Add((CuttingMachineError)errorFlag);
            }

            // Start with the error that we use the most lately.
            // This allows our value that is being assigned to be completely matching.
            sortable = sortable.OrderByDescending(e => e).ToList();

            foreach (var errorFlag in sortable)
            {
                // Check if there is an error on the value.
                if (!error.HasFlag(errorFlag))
                {
                    continue;
                }

                if (CuttingMachineCursors.TryGetValue(errorFlag, out var cursor))
                {
                    return cursor;
                }

                break;
            }

            return CustomCursor.None;
        }

        /// <summary>
        /// The tempura override name takes priority, then the rice-only nigiri name, then the
        /// recipe name, then the plain product group name.
        /// </summary>
        public static string GetProductPartLocKey(ProductPart productPart)
        {
            var tempura = productPart.GetComponent<SushiProductTempura>();
            if (tempura != null && tempura.HasTempura)
            {
                var overrideLocId = GetTempuraOverrideLocId(productPart.stats.productID);
                // An empty override means no override for this product, so the normal name lookup
                // runs.
                if (!string.IsNullOrEmpty(overrideLocId))
                {
                    return overrideLocId;
                }
            }

            if (productPart is SushiProductPart sushiProductPart)
            {
                // A nigiri treated as rice only is named after its rice part, not after its own
                // ID.
                if (sushiProductPart is Nigiri coveredNigiriPart && coveredNigiriPart.IsConsideredRiceOnly)
                {
                    return LanleTix.TemporalSingleton<ProductsManager>.Me
                        .GetProductGroup(coveredNigiriPart.RiceProductPartStats.productID).NameLocId;
                }

                if (DishEvaluationMethods.TryGetRecipeLocId(sushiProductPart, out var recipeLocId))
                {
                    return recipeLocId;
                }
            }

            // This uses productPart.ID, while the tempura lookup above uses stats.productID.
            return LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(productPart.ID).NameLocId;
        }

        /// <summary>
        /// Same lookup for saved or detached data, with no nigiri or recipe step.
        /// </summary>
        public static string GetProductPartLocKey(int productId, SushiProductTempuraData tempuraData)
        {
            if (tempuraData.hasTempura)
            {
                var overrideLocId = GetTempuraOverrideLocId(productId);
                if (!string.IsNullOrEmpty(overrideLocId))
                {
                    return overrideLocId;
                }
            }

            return LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(productId).NameLocId;
        }

        /// <summary>
        /// Returns string.Empty rather than null when the product has no override.
        /// </summary>
        public static string GetTempuraOverrideLocId(int productId)
        {
            return Game.Configurations.Sushi.Tempura.TempuraLocIdOverrides.TryGetValue(productId, out var overrideLocId)
                ? overrideLocId
                : string.Empty;
        }

        public static Sprite GetTempuraOverrideIcon(int productId)
        {
            return Game.Configurations.Sushi.Tempura.TempuraIconOverrides.TryGetValue(productId, out var iconReference)
                ? iconReference.LoadAsset<Sprite>()
                : null;
        }

        /// <summary>
        /// A battered product returns only its override icon. When the product has no override, the
        /// result is null with no fallback to the group icon.
        /// </summary>
        public static Sprite GetProductIcon(ProductPart productPart)
        {
            var productId = productPart.stats.productID;

            var tempura = productPart.GetComponent<SushiProductTempura>();
            if (tempura != null && tempura.HasTempura)
            {
                return GetTempuraOverrideIcon(productId);
            }

            var group = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(productId);
            // An unknown product group gives a null icon instead of throwing.
            return group != null ? group.icon : null;
        }
    }
}
