/*
 * Breaks one product part into several new ones when a hard throw collision, a knife hit, or the
 * special action button while held triggers it. Breaking creates a spawner object for each id at
 * its matching spawn transform. When the part is held, it is thrown first and the first id is
 * created straight into the player's hand. Each created part inherits flavour, thermal,
 * virtual-part and temperature state scaled by volume, and is thrown unless the player holds it. A
 * count of spawned parts gates destruction of this object, and IsBroken keeps the break from
 * running twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LanleTix;
using DarkTonic.MasterAudio;

public class CombinedProductPart : ProductPart
{
    [SerializeField]
    private float breakSpeed;
    [SerializeField]
    private string inHandBreakSound;
    [SerializeField]
    private string normalBreakSound;
    [SerializeField]
    private string breakButtonLabelLocalizationID;

    [Header("[ First element will reamain in hand ]")]
    [SerializeField]
    private List<int> productPartsIDCollection;
    [SerializeField]
    private List<Transform> productPartsSpawnPositions;

    private int spawnedCounter;
    
    private WaitUntil waitUntilDestroyed;

    /// <summary>
    /// Counts every spawn callback, including ones whose part was already null, so destruction
    /// still goes ahead.
    /// </summary>
    private bool FinishedSpawning => spawnedCounter >= ProductPartsIDCollection.Count;

    public bool HasProductsToSpawn => productPartsIDCollection.Count > 0;
    public bool IsBroken { get; private set; }

    public float BreakSpeed => breakSpeed;

    public List<int> ProductPartsIDCollection => productPartsIDCollection;
    public List<Transform> ProductPartsSpawnPositions => productPartsSpawnPositions;

    public override void OnThrowCollision(Collision collision)
    {
        base.OnThrowCollision(collision);

        if (HasProductsToSpawn)
        {
            // Only a collision whose relative speed exceeds breakSpeed breaks the part: with
            // breakSpeed 5, an impact of 6 breaks it and 4 does not.
            if (collision.relativeVelocity.magnitude > BreakSpeed)
            {
                if (IsInHand())
                {
                    StartCoroutine(BreakAtEndOfFrame(BreakInHand));
                }
                else
                {
                    StartCoroutine(BreakAtEndOfFrame(Break));
                }
            }
        }
    }
    
    public override void Update()
    {
        base.Update();
        if (HasProductsToSpawn)
        {
            if (ShouldBreakInHand())
            {
                StartCoroutine(BreakAtEndOfFrame(BreakInHand));
            }
        }
    }

    public override void Awake()
    {
        base.Awake();
        // Built once and reused by every DelayDestroying run.
        waitUntilDestroyed = new WaitUntil(() => FinishedSpawning);
    }

    public void KnifeHit()
    {
        if (HasProductsToSpawn)
        {
            if (IsInHand())
            {
                BreakInHand();
            }
            else
            {
                Break();
            }
        }
    }

    private bool ShouldBreakInHand()
    {
        return IsInHand() && PressedBreakButton();
    }

    private bool IsInHand()
    {
        return Player.Me.ActiveMovable == this;
    }

    private bool PressedBreakButton()
    {
        return Game.Input.SpecialAction.GetButtonDown(true, breakButtonLabelLocalizationID);
    }

    private void Break()
    {
        // IsBroken is set before spawning, so any later trigger returns at once. Spawning starts
        // at index 0 here because nothing goes to the hand.
        if (IsBroken)
        {
            return;
        }

        IsBroken = true;
        SpawnProducts(0);
        MasterAudio.PlaySound3DAtTransformAndForget(normalBreakSound, transform);
        StartCoroutine(DelayDestroying());
    }

    private IEnumerator DelayDestroying()
    {
        // Waits until every expected part has reported back before destroying this object; if a
        // spawn never reports, the object remains.
        yield return waitUntilDestroyed;
        Destroy(this.gameObject);
    }

    private void BreakInHand()
    {
        if (IsBroken)
        {
            return;
        }

        IsBroken = true;
        // The held part is thrown first, then entry 0 is created at the hand spawn point and the
        // rest at positions 1 onward.
        Singleton<ActionsManager>.Me.Throw(Player.Me.ActiveMovable, false, 1f, false);
        SpawnFirstProductInHand();
        SpawnProducts(1);
        MasterAudio.PlaySound3DAtTransformAndForget(inHandBreakSound, transform);
        StartCoroutine(DelayDestroying());
    }

    private void SpawnFirstProductInHand()
    {
        int productToSpawnId = ProductPartsIDCollection[0];
        ProductsManager.Me.CreateProduct(productToSpawnId, Player.Me.HandSpawnPoint, transform.position, false).ProductPartSpawned += ProductOnProductPartSpawned;
    }

    private void SpawnProducts(int startIndex)
    {
        for (int i = startIndex; i < ProductPartsIDCollection.Count; i++)
        {
            // Each spawner is a new bare GameObject placed at the matching transform and given the
            // id to create; its ProductSpawned event chains to the part-spawned handler.
            GameObject spawner = new GameObject();
            SpawnPointThatSpawnsProductPart pointThatSpawnsProductPart = spawner.AddComponent<SpawnPointThatSpawnsProductPart>();
            pointThatSpawnsProductPart.UseSelfTransformSetup = true;

            spawner.transform.position = ProductPartsSpawnPositions[i].transform.position;
            spawner.transform.rotation = ProductPartsSpawnPositions[i].transform.rotation;
            pointThatSpawnsProductPart.idToCreate = ProductPartsIDCollection[i];

            pointThatSpawnsProductPart.ProductSpawned += ProductSpawnerOnProductSpawned;
        }
    }

    private void ProductSpawnerOnProductSpawned(Product product)
    {
        product.ProductPartSpawned += ProductOnProductPartSpawned;
    }

    private void ProductOnProductPartSpawned(ProductPart productPart)
    {
        spawnedCounter++;
        if (productPart.IsNull())
        {
            Debug.LogError($"Somehow productPart is already null, early return.");
            return;
        }

        ApplySelfSetupToCreatedProductPart(productPart);

        // Any created part the player is not holding is thrown from where it appeared.
        if (Player.Me.ActiveMovable != productPart)
        {
            Singleton<ActionsManager>.Me.Throw(productPart, false, 1f, false);
        }
    }

    #region SetupCreatedProductPart

    private void ApplySelfSetupToCreatedProductPart(ProductPart productPart)
    {
        // The volume ratio scales quantities: a part of volume 0.5 from a parent of volume 2 gets
        // 0.25, so a taken flavour of 8 becomes 2 and a virtual part quantity of 4 becomes 1.
        // FlavourValue, thermal values and temperature are copied unscaled.
        float myVolume = this.physicsController.Volume;
        float partVolume = productPart.PhysicsController.Volume;
        float calculatedFullRatio = partVolume / myVolume;

        ApplyFlavoursSetupToCreatedProductPart(productPart, calculatedFullRatio);
        ApplyThermalSetupToCreatedProductPart(productPart);
        ApplyVirtualProductStatsSetupToCreatedProductPart(productPart, calculatedFullRatio);
        ApplyPhysicsSetupToCreatedProductPart(productPart);

        productPart.TriggerBlendTextures();
    }

    private void ApplyFlavoursSetupToCreatedProductPart(ProductPart productPart, float applyRatio)
    {
        productPart.stats.flavour.FlavourValue = this.stats.flavour.FlavourValue;
        // The dictionary is replaced, not merged, so flavours the new part already had are
        // dropped.
        productPart.stats.takenFlavours = new Dictionary<int, float>();
        foreach (KeyValuePair<int, float> flavour in this.stats.takenFlavours)
        {
            productPart.stats.takenFlavours.Add(flavour.Key, flavour.Value * applyRatio);
        }
    }

    private void ApplyThermalSetupToCreatedProductPart(ProductPart productPart)
    {
        // Goodness is cloned, then each type's average is spread over the new part's area count
        // and its single-area point value copied, followed by the visual point value.
        productPart.stats.thermalGoodness = this.stats.thermalGoodness.Clone();
        foreach (GoodnesType goodType in GoodnessTypes.Array)
        {
            productPart.stats.thermalGoodness.SetAverageValue(goodType, this.stats.thermalGoodness.GetAverageValue(goodType), productPart.stats.thermalGoodness.Areas.Count);

            productPart.SetSingleThermalAreaPointValue(goodType, GetSingleThermalAreaPointValue(goodType));
        }

        productPart.SetSingleThermalAreaVisualPointValue(GetSingleThermalAreaVisualPointValue());
    }

    private void ApplyVirtualProductStatsSetupToCreatedProductPart(ProductPart productPart, float applyRatio)
    {
        foreach (ProductPartStats virtualPart in this.virtualProductPartStats)
        {
            ProductPartStats clonedPart = virtualPart.Clone();
            clonedPart.quantity *= applyRatio;

            productPart.virtualProductPartStats.Add(clonedPart);
        }
    }

    private void ApplyPhysicsSetupToCreatedProductPart(ProductPart productPart)
    {
        productPart.PhysicsController.Temperature = this.physicsController.Temperature;
    }

    #endregion

    IEnumerator BreakAtEndOfFrame(System.Action breakCallback)
    {
        // Runs the callback after the frame's rendering; several triggers in one frame each queue
        // a run, and IsBroken lets only the first act.
        yield return new WaitForEndOfFrame();
        breakCallback?.Invoke();
    }
}
