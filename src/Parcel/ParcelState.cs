/*
 * Parcel states; Incoming is the zero value, so it is the default.
 */
namespace Parcel {
    public enum ParcelState {
        Incoming,
        Pending,
        Received
    }
}
