/*
 * Lifecycle states of a sushi order, with Unknown as the zero default.
 */
namespace Sushi {
    public enum SushiOrderState {
        Unknown, Pending, Declined, Active, Finished, Expired, AwaitingCustomer
    }
}
