/*
 * Data asset for a repair company: its ID, logo, price and time multipliers, cap on repairs in
 * progress, and the wearing ratio applied when a repair starts.
 */
using UnityEngine;
using LanleTix;

[CreateAssetMenu(fileName = "Company", menuName = "CS/Company", order = 99)]
[System.Serializable]
public class RepairCompany : ScriptableObject {
    public int ID;
    public string Name;
    public Texture Logo;
    public float PriceMultipler = 1;
    public float RepairTimeMultipler = 1;
    public int MaxRepairCount = 5;
    public float WearingRatioAfterRepair = 1f;
}
