/*
 * Exposes a customer trend for one product: whether it is set or expired, its time and curve, and
 * its value now or at a given normalized time, raising Changed on updates.
 */
using System;
using UnityEngine;

namespace Sushi {
    public interface ICustomersTrendLogic {
        event Action Changed;

        bool IsTrendSet { get; }
        bool IsTrendExpired { get; }
        float TrendNormalizedTime { get; }
        AnimationCurve TrendCurve { get; }
        int TrendProductId { get; }

        float GetTrendValue();
        float GetTrendValue(float normalizedTime);
    }
}
