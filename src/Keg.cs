/*
 * Fluid source that allows adding only while its tap switch is in mode 1 and ends any adding when
 * the tap goes to mode 0.
 */
using UnityEngine;

public class Keg : InfiniteFluidProduct {

    [Header("Keg")]

    [SerializeField]
    private Switch tap;

    [SerializeField]
    private Transform tiltComparisonPoint;

    public float CustomQuantity = 10000;

    public override bool AddingReady {
        get {
            return base.AddingReady && tap.Mode == 1;
        }
    }

    public override void Awake() {
        base.Awake();
        tap.OnSwitchMode += OnTapModeChanged;
    }

    protected override Transform TiltComparisonPoint {
        get {
            return tiltComparisonPoint;
        }
    }

    public override void ChangeTransmissionRate()
    {
        // Always uses minQuantityPerSphere, whatever the tilt or flow state.
        virtualProductTransporter.ChangeQuantityPerSphere(minQuantityPerSphere);
    }

    private void OnTapModeChanged(int newMode) {
        if (newMode == 0) {
            EndAdd();
        }
    }

}
