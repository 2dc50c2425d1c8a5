/*
 * Swaps a material for a replacement and exposes an integer order value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SoftMasking {
    public interface IMaterialReplacer {
        int order { get; }
        Material Replace(Material material);
    }
}
