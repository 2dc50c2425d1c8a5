/*
 * Lets any event send itself with Send(), going through the shared AnalyticsWrapper instance,
 * which is created on first use.
 */
using FENRATRA.Analytics.Interfaces;

namespace FENRATRA.Analytics
{
    public static class IAnalyticsEventExtensions
    {
        public static void Send(this IAnalyticsEvent analyticsEvent)
        {
            AnalyticsWrapper.Instance.SendEvent(analyticsEvent);
        }
    }
    
}
