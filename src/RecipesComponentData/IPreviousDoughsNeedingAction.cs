/*
 * Holds a settable list of SerializedDoughCakeLayer entries from previous components.
 */
using System.Collections.Generic;
using Baking;

namespace RecipesComponentData {
    public interface IPreviousDoughsNeedingAction
    {
        List<SerializedDoughCakeLayer> PrevComponentDoughs { get; set; }
    }
}
