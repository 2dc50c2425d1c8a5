/*
 * Slides PhoneModel toward HidePoint while repair mode is active and enough colliders are inside
 * this object's trigger, and slides it back when they leave.
 */
using UnityEngine;

public class PhoneHider : MonoBehaviour
{
    public int Counter;
    public GameObject PhoneModel;
    public Transform HandPoint;
    public Transform HidePoint;
    [Range(1f, 5f)]
    public float HideSpeedMultipler = 3f;
    private float moveTimer;

    /// <summary>
    /// Needs at least two overlapping colliders, because the count must exceed 1.
    /// </summary>
    private bool SomethingInTrigger => this.Counter > 1;

    private void Update()
    {
        if (!LanleTix.Singleton<RepairMode>.Me.IsActive)
            return;
        // moveTimer stays within 0..1; with the multiplier at 3, a full slide takes about a third
        // of a second.
        if (this.SomethingInTrigger)
            this.moveTimer += Time.deltaTime * this.HideSpeedMultipler;
        else
            this.moveTimer -= Time.deltaTime * this.HideSpeedMultipler;
        this.moveTimer = Mathf.Clamp(this.moveTimer, 0.0f, 1f);
        // The motion is eased by SinPow01WithMargins and runs from this object's position to
        // HidePoint.
        this.PhoneModel.transform.position = Vector3.Lerp(this.gameObject.transform.position, this.HidePoint.position, PresentationUtils.SinPow01WithMargins(this.moveTimer, 0.6f, 0.0f, 0.2f));
    }

    private void OnTriggerEnter(Collider other)
    {
        ++this.Counter;
    }

    private void OnTriggerExit(Collider other)
    {
        --this.Counter;
    }
}
