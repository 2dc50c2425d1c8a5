using UnityEngine;

/// <summary>
/// Skewer fitting overrides for one item.
/// </summary>
public class CustomSkewerSettings : MonoBehaviour
{
    /// <summary> custom size of object calculated on Skewer, attach point using Z value </summary>
    [Header("Custom size of object calculated on Skewer, attach point using Z value")]
    [SerializeField]
    private Vector3 customVectorValue = Vector3.zero;
    [SerializeField]
    private Vector3 additiveRotation;
    [SerializeField]
    private Vector3 customClickableBoxSize;

    public Vector3 CustomSize => customVectorValue;
    public Vector3 AdditiveRotation => additiveRotation;
    public Vector3 CustomClickableBoxSize => customClickableBoxSize;
}
