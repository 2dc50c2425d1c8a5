using System;

namespace Initialization {
    public interface IInitializable
    {
        bool Initialized { get; }
        /// <summary>
        /// Completion is signalled through the initialized callback, so it may finish after the
        /// call returns.
        /// </summary>
        void Initialize(Action initialized);
        void Deinitialize();
    }
}
