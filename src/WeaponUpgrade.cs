/*
 * Marks one rifle upgrade type. IsUnlocked starts false, only UnlockUpgrade sets it, and nothing
 * here clears it.
 */
using Shelter;
using UnityEngine;

public class WeaponUpgrade : MonoBehaviour
{
    [SerializeField] 
    private Rifle.Upgrade upgradeType;

    public Rifle.Upgrade UpgradeType => upgradeType;
    
    public bool IsUnlocked { get; private set; }

    public void UnlockUpgrade()
    {
        IsUnlocked = true;
    }
}
