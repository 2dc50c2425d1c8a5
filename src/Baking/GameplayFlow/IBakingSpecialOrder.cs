/*
 * Adds setters to the read-only special order view for each order state change, plus one that
 * marks the realization notification as shown.
 */
namespace Baking.GameplayFlow
{ 
	public interface IBakingSpecialOrder : IBakingSpecialOrderRead
	{
		void SetOrderAvailable();
		void SetOrderAccepted();
		void SetOrderCompleted();
		void SetOrderFailed();
		void SetRealizationNotificationShown();
	}
}
