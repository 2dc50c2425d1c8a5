/*
 * Injects a strategy from a source ContextObjectData into a destination ContextObjectData.
 */
using UnityEngine;

namespace Context.Utils {
    public interface InjectStrategyComponent
    {
        void InjectStrategy(ContextObjectData src, ContextObjectData dst);
    }
}
