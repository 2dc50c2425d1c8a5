/*
 * Scales, and optionally moves, a fill object to show how much of the product's starting mass is
 * left, refreshing whenever the transmission rate changes.
 */
using UnityEngine;

public class InfiniteFluidProductWithFill : InfiniteFluidProduct
{
    [SerializeField] private GameObject Fill;
    [SerializeField] private bool changePosition;
    [SerializeField] private Transform fillFullPosition;
    [SerializeField] private Transform fillEmptyPosition;
    [SerializeField] private Vector3 scaleMask = Vector3.up;
    [SerializeField] private Vector3 fillFullScale = Vector3.one;
    [SerializeField] private Vector3 fillEmptyScale = Vector3.zero;
    private float startingProductValue;

    protected override void Start()
    {
        base.Start();
        // The mass at Start is the full reference, and later masses are read as a fraction of it.
        startingProductValue = this.GetMass();
    }

    public override void ChangeTransmissionRate()
    {
        base.ChangeTransmissionRate();
        SetFillHeight();
    }

    public void SetFillHeight()
    {
        float lerpVal = this.GetMass() / startingProductValue;

        if (changePosition)
        {
            Fill.transform.position = Vector3.Lerp(fillEmptyPosition.position, fillFullPosition.position, lerpVal);
        }

        // scaleMask picks the axes to animate, and the other axes keep the current local scale.
        // With the default settings, a mass of 25 out of 100 gives 0.25 and a y scale of 0.25.
        Vector3 fillFullS = Vector3.Scale(fillFullScale, scaleMask) + Vector3.Scale(Fill.transform.localScale, Vector3.one - scaleMask);

        Vector3 fillS = Vector3.Lerp(Vector3.Scale(fillEmptyScale, scaleMask) + Vector3.Scale(Fill.transform.localScale, Vector3.one - scaleMask), fillFullS, lerpVal);

        Fill.transform.localScale = fillS;

        if (lerpVal <= 0)
        {
            Fill.SetActive(false);
        }
    }
}
