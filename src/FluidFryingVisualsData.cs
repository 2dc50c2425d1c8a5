/*
 * Unity asset that links a product id to the particle effect type and the sound name used for
 * frying; the sound name defaults to "Frying".
 */
using UnityEngine;

[CreateAssetMenu(fileName ="FluidFryingVisualsData", menuName ="CS/FluidFryingVisualsData", order =102)]
public class FluidFryingVisualsData : ScriptableObject
{
    public int productID;

    [EnumSubmenuDrawerProperty]
    public VFXType fryingParticlesVFXType;

    public string fryingSound = "Frying";
}
