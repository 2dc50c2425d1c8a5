/*
 * Dispenses the product's quantity as spawned part objects for as long as adding is active. Each
 * spawned part takes its share from stats.quantity, and the remaining share of the start quantity
 * drives the visuals: decorative objects are destroyed at random until their count matches it, and
 * a fill object slides between a minimum and a maximum marker. A thrown break spawns loose parts
 * in proportion to the decoration still left. Start records the starting counts that all later
 * ratios divide by.
 */
using System.Collections;
using System.Collections.Generic;
using CS.GUI;
using DG.Tweening;
using Pizza;
using UnityEngine;
using LanleTix;

public class InfiniteSpawnProduct : InfiniteProduct, ICollisionSoundable
{
    public List<GameObject> objectsTodestroyWhenSpawned = new List<GameObject>();
    public float partsSpawnTime;
    public float spawnQuantity;
    public bool shouldBump;
    [SerializeField] private float bumpSpeed = 0.1f;
    [SerializeField] private float bumpDistance = 0.001f;
    /// <summary>
    /// Decoration count and quantity captured in Start; the ratios below divide by them, and a
    /// starting quantity of 0 turns off the spawn-time visual updates and break spawning.
    /// </summary>
    protected int initialSpawnObjectsQuantity;
    protected float initialProductQuantity;
    /// <summary>
    /// Set on the first breaking collision so a product only breaks once.
    /// </summary>
    private bool isBreaked;
    [SerializeField] private int maxSpawnObjectsOnBreak;
    public string collisionSound;

    [SerializeField] private bool keepFillOnQuantityOut;
    [SerializeField] private GameObject fillGameObject;
    [SerializeField] private Transform fillMinimumValuePosition;
    [SerializeField] private Transform fillMaximumValuePosition;

    /// <summary>
    /// Adding also needs some quantity left on top of the base conditions.
    /// </summary>
    public override bool AddingReady => base.AddingReady && stats.quantity > 0f;
    public bool AllowSpawnPartialQuantityProduct { get; set; }

    public string GetCollisionSoundName => collisionSound;

    protected override void Start()
    {
        base.Start();
        initialSpawnObjectsQuantity = objectsTodestroyWhenSpawned.Count;
        initialProductQuantity = stats.quantity;

        // A product that starts empty clears all its decoration and moves the fill to its minimum
        // position right away.
        if (Mathf.Approximately(stats.quantity, 0))
        {
            DestroyTillRatioMet(0);
            UpdateFillGameObject(0);
        }
    }

    protected override IEnumerator AddingCoroutine(float quantity)
    {
        GameObject pTemplate = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, @group.id.ToString());
        // The first part absorbs the leftover that is not a whole multiple: Quantity 2.5 with
        // spawnQuantity 1 gives a first part of 1.5 and parts of 1 after that.
        float remainder = Quantity % spawnQuantity;
        float singleInstanceQuantity = spawnQuantity + remainder;
        while (AddingStart)
        {
            if (AllowSpawnPartialQuantityProduct)
            {
                // With partial spawning allowed the part holds at most what remains of the
                // requested amount, such as 0.4 when only 0.4 is left.
                singleInstanceQuantity = Mathf.Clamp(spawnQuantity, 0f, quantity);
            }

            if (shouldBump)
            {
                transform.DOPunchPosition(transform.up * bumpDistance, bumpSpeed);
            }

            GameObject go = Instantiate(pTemplate);
            go.SetActive(true);
            go.transform.position = partSpawnPoint.position;
            MovableBackup.AddBackup(go);
            ProductPart pp = go.GetComponent<ProductPart>();
            pp.stats = stats.CloneToPartStats(this, singleInstanceQuantity);

            // The remaining share of the starting quantity sets how much decoration and fill stay
            // visible.
            if (initialProductQuantity != 0f)
            {
                stats.quantity -= singleInstanceQuantity;
                float ratio = Quantity / initialProductQuantity;
                DestroyTillRatioMet(ratio);
                UpdateFillGameObject(ratio);
            }

            // With this perk unlocked the whole product empties after the first part and the
            // coroutine stops.
            if (SkillSystem.TryGetPerkStatic<InfiniteBemarPizzaPerk>(out InfiniteBemarPizzaPerk perk) && perk.IsUnlock)
            {
                stats.quantity = 0f;
                DestroyTillRatioMet(0f);
                UpdateFillGameObject(0);
                EndAdd();
                yield break;
            }

            yield return new WaitForSeconds(partsSpawnTime);

            // After the wait, a product no longer ready has its quantity snapped to exactly 0 when
            // it is nearly empty and its visuals cleared before adding ends.
            if (!AddingReady)
            {
                if (Mathf.Approximately(stats.quantity, 0))
                {
                    stats.quantity = 0;
                    DestroyTillRatioMet(0f);
                    UpdateFillGameObject(0);
                }

                EndAdd();
            }

            quantity -= singleInstanceQuantity;

            // The amount just spawned is reported to the open pouring panel together with the new
            // part's stats.
            if (GUIKitchen.Me.pouring)
            {
                Dictionary<ProductPartStats, float> stast = new Dictionary<ProductPartStats, float>();
                stast.Add(pp.stats, pp.stats.quantity);
                GUIKitchen.Me.pouring.ReportDelta(singleInstanceQuantity, gameObject, false, true, stast);
            }

            // When less than one full part is left to add, adding ends unless partial parts are
            // allowed and some quantity still remains.
            if (quantity < spawnQuantity)
            {
                if (!AllowSpawnPartialQuantityProduct || quantity <= 0f)
                {
                    EndAdd();
                }
            }

            // Only the first part carries the remainder; every later part starts from
            // spawnQuantity.
            singleInstanceQuantity = spawnQuantity;
        }
    }

    public override void OnThrowCollision(Collision collision)
    {
        if (PhysicsController.CanBreak && !IsMoving)
        {
            if (!isBreaked)
            {
                isBreaked = true;
                // The broken flag is already set, so an unbreakable bottle ignores later hits as
                // well.
                if (SkillSystem.TryGetPerkStatic<UnbreakableBottles>(out UnbreakableBottles perk) && perk.IsUnlock)
                {
                    return;
                }

                EndAdd();
                // The first contact point and its normal decide where the break effects play.
                ContactPoint p = collision.contacts[0];
                ProcessCollision(p.point, p.normal);
                PhysicsController.Break(collisionSound, 3f);
            }
        }
    }

    public override void ProcessCollision(Vector3 contactPoint, Vector3 normal)
    {
        if (VFXController == null)
        {
            VFXController = QualityManager.Me.GetVFX(VFXParticleType);
        }

        if (maxSpawnObjectsOnBreak != 0 && initialProductQuantity != 0f)
        {
            GameObject pTemplate = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, group.id.ToString());

            // Integer division: 20 starting objects, a cap of 5 and 12 objects left give 12 / (20
            // / 5) = 3 loose parts; the Max guards against dividing by zero when the cap exceeds
            // the starting count.
            int brokenPartsCount = objectsTodestroyWhenSpawned.Count /
                                       Mathf.Max(1, initialSpawnObjectsQuantity / maxSpawnObjectsOnBreak);

            for (int i = 0; i < brokenPartsCount; i++)
            {
                GameObject go = Instantiate(pTemplate);
                go.SetActive(true);
                // Loose parts scatter within ±0.06 on x and y and 0 to 0.04 on z around the spawn
                // point.
                Vector3 randomOffset = new Vector3(Random.Range(-0.06f, 0.06f), Random.Range(-0.06f, 0.06f), Random.Range(0f, 0.04f));
                go.transform.position = partSpawnPoint.position + randomOffset;
                MovableBackup.AddBackup(go);
                ProductPart pp = go.GetComponent<ProductPart>();
                pp.FromBrokenPackage = true;
                pp.stats = stats.CloneToPartStats(this, spawnQuantity);
            }
        }
    }

    protected void UpdateFillGameObject(float ratioToMeet)
    {
        if (fillGameObject == null)
        {
            return;
        }

        // Ratio 0 puts the fill at the minimum marker and ratio 1 at the maximum.
        fillGameObject.transform.position = Vector3.Lerp(fillMinimumValuePosition.position,
            fillMaximumValuePosition.position, ratioToMeet);

        // Once destroyed, the fill compares equal to null and later updates return early.
        if (keepFillOnQuantityOut == false && Mathf.Approximately(ratioToMeet, 0f))
        {
            Destroy(fillGameObject);
        }
    }

    /// <summary>
    /// Removes random decoration until count divided by starting count is at most the ratio: 10
    /// objects and ratio 0.45 leave 4, and ratio 0 removes all of them.
    /// </summary>
    private void DestroyTillRatioMet(float ratioToMeet)
    {
        while (objectsTodestroyWhenSpawned.Count > 0 &&
               (objectsTodestroyWhenSpawned.Count * 1f / initialSpawnObjectsQuantity) > ratioToMeet)
        {
            DestroySpawn();
        }
    }

    private void DestroySpawn()
    {
        GameObject go = objectsTodestroyWhenSpawned.RandomElement();
        if (go != null)
        {
            objectsTodestroyWhenSpawned.Remove(go);
            Destroy(go);
        }
    }
}
