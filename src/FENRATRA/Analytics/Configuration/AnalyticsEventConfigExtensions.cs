/*
 * Matches a config entry to a Type by an ordinal, case-sensitive comparison of the type's full
 * name with the stored name. IsOfType simply reverses the arguments of IsEvent.
 */
using System;

namespace FENRATRA.Analytics.Configuration
{
    public static class AnalyticsEventConfigExtensions
    {
        public static bool IsEvent(this Type type, AnalyticsEventConfig eventConfig)
        {
            return String.Equals(type.FullName, eventConfig.EventType);
        }
        public static bool IsOfType(this AnalyticsEventConfig config, Type t)
        {
            return t.IsEvent(config);
        }
    }
}
