/*
 * Serializable record pairing a named entry with its destructible and repairable components, first
 * repair cost, repair time and unlock-repair flags.
 */
using UnityEngine;

[System.Serializable]
public class SSSDataCell
{
    public string Name;

    [SerializeField] public ActionDestructable actionDestructable;
    [SerializeField] public Repairable repairable;

    [SerializeField] public int FirstRepairCost = 0;
    [SerializeField] public int RepairTimeInSeconds = 0;
    [SerializeField] public bool RepairOnUnlock = false;
    [SerializeField] public bool InstantRepairOnUnlock = false;
}
