/*
 * Exposes a ParcelsManager through the Parcels property.
 */
using UnityEngine;

namespace Parcel {
    public interface IParcelsServiceOwner {
        ParcelsManager Parcels { get; }
    }
}
