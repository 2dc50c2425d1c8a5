/*
 * Dependable debug drawer whose drawing is supplied as an Action.
 */
using System;

namespace DebugOptions {
    public interface IInjectableDebugDrawer : IDependableDebugDrawer
    {
        Action DrawDebugAction { get; }
    }
}
