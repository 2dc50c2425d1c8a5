/*
 * Any shot, whatever its damage, runs the seedling monster's death processing after the base hit
 * effects. Start fills the reference if it is unset.
 */
using Shelter.Farm;
using UnityEngine;

[RequireComponent(typeof(SeedlingMonster))]
public class SeedlingMonsterShootableComponent : ShootableComponent
{
    [SerializeField]
    SeedlingMonster seedlingMonster;

    private void Start()
    {
        if (seedlingMonster == null)
        {
            seedlingMonster = GetComponent<SeedlingMonster>();
        }
    }

    public override void GetShot(RaycastHit hitPoint, float damage)
    {
        base.GetShot(hitPoint, damage);
        seedlingMonster.ProcessMonsterDeath();
    }
}
