/*
 * A product part for an egg that cooks, cracks, splits or breaks, and spawns whatever it turns
 * into. Each frame it checks whether the player holding it pressed the crack action, and whether
 * microwave heat calls for an explosion. Each physics step it records how far it moved and raises
 * its cooking state from the average thermal goodness. The state then picks the result when it is
 * cracked in hand, thrown hard against something or split: egg white and yolk, a fried egg, a
 * peeled egg or stains. Shells are spawned and thrown, and the egg destroys itself.
 */
using DarkTonic.MasterAudio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Egg : ProductPart
{
    /// <summary>
    /// Product ids passed to ProductsManager and SpawnPointThatSpawnsProductPart to spawn the fried
    /// egg, the boiled (peeled) egg and the top and bottom shells.
    /// </summary>
    [SerializeField]
    private int FriedEggID = 160;
    [SerializeField]
    private int EggID = 161;
    [SerializeField]
    private int BoiledEggID = 162;
    [SerializeField]
    private int TopShellID = 163;
    [SerializeField]
    private int BotShellID = 164;
    [Header("Egg")]
    [SerializeField]
    private Egg.EggState CurrentState;
    
    [SerializeField]
    private BrushData BrushSplashedEggProtein;
    [SerializeField]
    private BrushData BrushSplashedEggVitelline;
    /// <summary>
    /// Caps SpawnSingleShell at two shells for the life of this egg.
    /// </summary>
    [SerializeField]
    private int shellCount;
    [SerializeField]
    private Configuration.StandsConfiguration.VirtualProductSphereDataCell.VirtualSphereTypes virtualSphereType;
    
    /// <summary>
    /// Product group ids looked up for the egg white liquid and the spawned yolk part.
    /// </summary>
    private const int EggWhiteID = 2000;
    
    private const int YolkID = 2001;
    
    /// <summary>
    /// Compared strictly against AverageThermalGoodness: 5 gives PartlyCoagulated, 10 gives
    /// Coagulated, and exactly 9 stays PartlyCoagulated.
    /// </summary>
    private const float PartlyCoagulatedThreshold = 2f;
    
    private const float CoagulatedThreshold = 9f;
    
    /// <summary>
    /// The egg explodes once microwave heat is the dominating thermal goodness and its value is
    /// above 5.
    /// </summary>
    private const float MicrowaveExplodeThreshold = 5f;
    
    /// <summary>
    /// Sideways distance from the egg centre at which each split shell appears.
    /// </summary>
    private const float YolkSplitShellPositionOffset = 0.05f;
    
    /// <summary>
    /// Added along world Y to place the egg white emitter; a negative value puts it below the egg
    /// centre.
    /// </summary>
    [SerializeField]
    private float eggWhiteTransporterGlobalYOffset = -0.2f;
    
    public float DrawStainPositionPivot = 0.15f;

    /// <summary>
    /// Compared with the relative collision speed in OnThrowCollision.
    /// </summary>
    public float SpeedNeededToCrack = 4f;

    /// <summary>
    /// Set before Destroy so that later collisions in the same frame are ignored, because Destroy
    /// only takes effect at the end of the frame.
    /// </summary>
    private bool isCracked;

    /// <summary>
    /// Displacement per fixed step, not per second.
    /// </summary>
    private float _eggVelocity;

    private Vector3 _moveDirection;
    
    /// <summary>
    /// Post-incremented in the transform-based SpawnEgg so that it spawns at most one egg.
    /// </summary>
    private int spawnEggCount;

    public enum EggType : int { Splashed = 0, Fried = 1, Peeled = 2, Normal = 3 }

    public enum EggState : int { Raw = 0, PartlyCoagulated = 1, Coagulated = 2 }
    
    /// <summary>
    /// Cracking is checked before exploding, and both paths destroy this object.
    /// </summary>
    public override void Update()
    {
        base.Update();
        if(ShouldCrack())
        {
            Crack();
        }
        if (ShouldExplode())
        {
            Explode();
        }
    }

    /// <summary>
    /// Movement is recorded before the state update; DrawVitelline relies on these movement fields.
    /// </summary>
    private void FixedUpdate()
    {
        UpdateMoveProperties();

        UpdateCurrentState();
    }

    /// <summary>
    /// Only raw eggs split. The coroutine spawns the white at once, waits spawnDelay, then spawns
    /// the yolk and shells and destroys the egg.
    /// </summary>
    public void SplitYolk(Container eggWhiteIgnoreContainer, float spawnDelay)
    {
        if (CurrentState != EggState.Raw)
        {
            return;
        }

        Game.Coroutines.StartCoroutine(SplitYolkCoroutine(eggWhiteIgnoreContainer, spawnDelay));
    }
    IEnumerator SplitYolkCoroutine(Container eggWhiteIgnoreContainer, float spawnDelay)
    {
        SpawnEggWhite(eggWhiteIgnoreContainer);
        yield return new WaitForSeconds(spawnDelay);
        SpawnYolk();

        SpawnYolkSplitShells();

        Destroy(gameObject);
    }

    private void SpawnYolk()
    {
        SpawnPointThatSpawnsProductPart yolkSpawn = SpawnPointThatSpawnsProductPart.RequestSpawn(YolkID, transform);
        yolkSpawn.ImmediateUnregisterMovable = true;
    }

    private void SpawnEggWhite(Container eggWhiteIgnoreContainer)
    {
        // Builds a temporary GameObject with a VirtualProductTransporter that carries the whole
        // egg white group quantity as liquid. The object is destroyed when the transporter raises
        // QuantityEnd, and eggWhiteIgnoreContainer is handed to the particles.
        QualityVFXController vfx = LanleTix.Singleton<QualityManager>.Me.GetVFX(VFXType.EggWhite);

        ProductGroup productGroup = LanleTix.TemporalSingleton<ProductsManager>.Me.GetProductGroup(EggWhiteID);

        float quantityOfEggWhite = productGroup.stats.quantity;
                
        GameObject eggWhiteSpawner = new GameObject();
        eggWhiteSpawner.transform.position = transform.position + Vector3.up * eggWhiteTransporterGlobalYOffset;
        eggWhiteSpawner.transform.rotation = transform.rotation;

        VirtualProductTransporter eggWhiteTransporter = eggWhiteSpawner.AddComponent<VirtualProductTransporter>();
        eggWhiteTransporter.QuantityEnd += () => { Destroy(eggWhiteSpawner); };
        eggWhiteTransporter.transportEmmisionRate = 0f;
        eggWhiteTransporter.AddProducts(productGroup.stats.CloneToPartStats(productGroup.id, ProductType.Liquid, quantityOfEggWhite));
        eggWhiteTransporter.SetParticle(vfx, eggWhiteSpawner.transform, quantityOfEggWhite, quantityOfEggWhite, Temperature, virtualSphereType, eggWhiteIgnoreContainer);
    }

    private void SpawnYolkSplitShells()
    {
        // Swapping the cross product operands gives opposite horizontal directions across the
        // view. With the camera looking along +Z the top shell goes to +X and the bottom shell to
        // -X. If the camera looks straight up or down, both products are zero and the shells spawn
        // at the egg centre.
        Vector3 topShellThrowDirection = Vector3.Cross(Vector3.up, FpsCamera.Me.transform.forward);
        Vector3 bottomShellThrowDirection = Vector3.Cross(FpsCamera.Me.transform.forward, Vector3.up);
        Vector3 topEggShellSpawnLocation = transform.position + topShellThrowDirection.normalized * YolkSplitShellPositionOffset;
        Vector3 bottomEggShellSpawnLocation = transform.position + bottomShellThrowDirection.normalized * YolkSplitShellPositionOffset;

        // Once a shell part spawns, it is thrown in its direction and registered as a fractured
        // object.
        SpawnPointThatSpawnsProductPart topShellSpawn = SpawnPointThatSpawnsProductPart.RequestSpawn(TopShellID, topEggShellSpawnLocation, (ProductPart productPart) =>
        {
            LanleTix.Singleton<ActionsManager>.Me.Throw(productPart, topShellThrowDirection, true, 0.2f, false);
            Game.KitchenServices.FracturedObjects.AddFracturedObject(productPart.gameObject);
        });
        topShellSpawn.ImmediateUnregisterMovable = true;

        SpawnPointThatSpawnsProductPart botShellSpawn = SpawnPointThatSpawnsProductPart.RequestSpawn(BotShellID, bottomEggShellSpawnLocation, (ProductPart productPart) =>
        {
            LanleTix.Singleton<ActionsManager>.Me.Throw(productPart, bottomShellThrowDirection, true, 0.2f, false);
            Game.KitchenServices.FracturedObjects.AddFracturedObject(productPart.gameObject);
        });
        botShellSpawn.ImmediateUnregisterMovable = true;
    }

    private bool ShouldExplode()
    {
        // Without stats the egg never explodes.
        if(stats == null)
        {
            return false;
        }
        var toCompare = stats.thermalGoodness.GetDominatingThermalGoodness();
        return toCompare.Key == GoodnesType.ThermalMicrowave && toCompare.Value > MicrowaveExplodeThreshold;
    }
    
    private bool ShouldCrack()
    {
        // Only reacts when this egg is the player's active movable and the crack button was
        // pressed this frame.
        return ((Player.Me.ActiveMovable == this) && Game.Input.SpecialAction.GetButtonDown(true, "tut_crackegg"));
    }

    private void UpdateCurrentState()
    {
        if(stats == null)
        {
            return;
        }
        // Coagulated is tested first; otherwise any value above 9 would also match the lower
        // threshold and stop at PartlyCoagulated.
        if(stats.thermalGoodness.AverageThermalGoodness > CoagulatedThreshold)
        {
            CurrentState = EggState.Coagulated;
            return;
        }
        if(stats.thermalGoodness.AverageThermalGoodness > PartlyCoagulatedThreshold)
        {
            CurrentState = EggState.PartlyCoagulated;
        }
    }

    private void Crack()
    {
        // Releases the egg from the hand before spawning at the hand spawn point. Raw and
        // PartlyCoagulated eggs both become fried eggs here.
        LanleTix.Singleton<ActionsManager>.Me.Throw(Player.Me.ActiveMovable, false, 1.0f, false);
        switch(CurrentState)
        {
            case EggState.Coagulated:
                SpawnEgg(EggType.Peeled, Player.Me.HandSpawnPoint);
                break;
            default:
                SpawnEgg(EggType.Fried, Player.Me.HandSpawnPoint);
                break;
        }
        MasterAudio.PlaySound3DAtTransformAndForget("Egg", this.transform, 1f, null, 0f, "SFX_EggBreak", null);
        SpawnYolkSplitShells();
        Destroy(this.gameObject);
    }

    private void Explode()
    {
        // Paints egg white stains both upward and downward from the egg. No yolk stain is drawn
        // here.
        LanleTix.Singleton<PaintManager>.Me.CreateStainParticles(transform.position, Vector3.up, BrushSplashedEggProtein, ParticlesType.Fluid, false);
        LanleTix.Singleton<PaintManager>.Me.CreateStainParticles(transform.position, Vector3.down, BrushSplashedEggProtein, ParticlesType.Fluid, false);
        MasterAudio.PlaySound3DAtTransformAndForget("Egg", this.transform, 1f, null, 0f, "SFX_EggSplosion", null);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// A null spawn point falls back to the transform overload, which is limited by spawnEggCount.
    /// Splashed and Normal spawn nothing in this overload.
    /// </summary>
    private void SpawnEgg(EggType eggType, SpawnPoint sp = null)
    {
        if (sp == null)
        {
            SpawnEgg(eggType);
            return;
        }
        switch (eggType)
        {
            case EggType.Fried:
                LanleTix.TemporalSingleton<ProductsManager>.Me.CreateProduct(FriedEggID, sp, transform.position, false);
                break;
            case EggType.Peeled:
                LanleTix.TemporalSingleton<ProductsManager>.Me.CreateProduct(BoiledEggID, sp, transform.position, false);
                break;
        }
    }

    private void SpawnEgg(EggType eggType)
    {
        // The first call sees 0 and goes on; every later call sees at least 1 and returns.
        if(spawnEggCount++ >= 1)
        {
            return;
        }
        switch(eggType)
        {
            case EggType.Fried:
                SpawnPointThatSpawnsProductPart.RequestSpawn(FriedEggID, transform, ProductSpawnerOnProductSpawned);
                break;
            case EggType.Peeled:
                SpawnPointThatSpawnsProductPart.RequestSpawn(BoiledEggID, transform, ProductSpawnerOnProductSpawned);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Splashed eggs paint stains at the contact. Any other type goes through the transform
    /// overload and logs a warning.
    /// </summary>
    private void SpawnEgg(EggType eggType, ContactPoint contact)
    {
        if (eggType == EggType.Splashed)
        {
            DrawSplashedEgg(contact);
            return;
        }
        SpawnEgg(eggType);
        Debug.LogWarning("Using ContactPoint to spawn not splashed egg is unnecessary");
    }

    private void SpawnEggshells(SpawnPoint targetSpawnPointTopShell = null, SpawnPoint targetSpawnPointBotShell = null)
    {
        SpawnSingleShell(true, targetSpawnPointTopShell);
        SpawnSingleShell(false, targetSpawnPointBotShell);
    }

    private void SpawnSingleShell(bool topShell, SpawnPoint targetSpawnPoint = null)
    {
        if(shellCount >= 2)
        {
            return;
        }
        shellCount++;
        // The optional target spawn point is set on the spawn request returned for the chosen
        // shell id.
        SpawnPointThatSpawnsProductPart.RequestSpawn(topShell ? TopShellID : BotShellID, transform, ProductSpawnerOnProductSpawned).optionalSpawnTarget = targetSpawnPoint;
    }

    private void ProductSpawnerOnProductSpawned(Product product)
    {
        // Hooks into each spawned product so that its parts can be thrown as they appear.
        product.ProductPartSpawned += ProductOnProductPartSpawned;
    }

    private void ProductOnProductPartSpawned(ProductPart productPart)
    {
        // Parts that are not in the player's hand are registered as fractured and thrown.
        if (Player.Me.ActiveMovable != productPart)
        {
            Game.KitchenServices.FracturedObjects.AddFracturedObject(productPart.gameObject);
            LanleTix.Singleton<ActionsManager>.Me.Throw(productPart, false, 1.0f, false);
        }
    }

    public override void OnThrowCollision(Collision collision)
    {
        if(isCracked)
        {
            return;
        }
        base.OnThrowCollision(collision);
        collision.gameObject.GetComponentInParent<ProductPart>();
        if (collision.relativeVelocity.magnitude > SpeedNeededToCrack)
        {
            // Destroy is deferred, so the rest of this method still runs and uses this egg's state
            // and transform.
            isCracked = true;
            Destroy(this.gameObject);
            switch (CurrentState)
            {
                case EggState.PartlyCoagulated:
                    SpawnEgg(EggType.Fried);
                    break;
                case EggState.Coagulated:
                    SpawnEgg(EggType.Peeled);
                    break;
                case EggState.Raw:
                    // A raw egg splashes at the first contact point and plays the wall hit sound.
                    SpawnEgg(EggType.Splashed, collision.contacts[0]);
                    MasterAudio.PlaySound3DAtTransformAndForget("Egg", this.transform, 1f, null, 0f, "SFX_EggWall", null);
                    break;
            }
            // If the egg was in the player's hand, it is thrown out of it so that the player is
            // not left holding a destroyed object.
            HandBreakingProtection();
            SpawnEggshells();
        }
    }

    private void HandBreakingProtection()
    {
        if (Player.Me.ActiveMovable == this)
        {
            LanleTix.Singleton<ActionsManager>.Me.Throw(Player.Me.ActiveMovable, false, 1f, false);
        }
    }

    private void UpdateMoveProperties()
    {
        // A zero last point counts as "not yet recorded", so the first step does not measure from
        // the world origin. An egg whose previous position is exactly the origin is treated the
        // same way.
        if (!_lastPoint.Equals(Vector3.zero))
        {
            _moveDirection = transform.position - _lastPoint;
            _eggVelocity = _moveDirection.magnitude;
        }
        _lastPoint = transform.position;
    }

    private Vector3 _lastPoint = Vector3.zero;

    private void DrawSplashedEgg(ContactPoint contact)
    {
        DrawProtein(contact);
        // The egg white stain is drawn at the contact right away, and the yolk stain is drawn 0.1
        // seconds later.
        Game.Coroutines.StartWaitForSeconds(delegate
        {
            DrawVitelline();
        }, WaitingTimeForSpawnProtein);
    }

    private void DrawProtein(ContactPoint contact)
    {
        DrawStainOnContactPoint(contact, BrushSplashedEggProtein);
    }

    private void DrawVitelline()
    {
        RaycastHit hit;
        // The ray starts at the last recorded position, backed off by twice the last step, and
        // points along the motion with a maximum length of 2. For a step of (0,-0.1,0), the origin
        // is 0.2 above the last point and the ray points down.
        Physics.Raycast(_lastPoint - (_moveDirection * DistanceMultiplerFromPointOfImpact), (_moveDirection * DistanceMultiplerFromPointOfImpact) * 2f, out hit, DistanceMultiplerFromPointOfImpact, (int)LanleTix.Singleton<PaintManager>.Me.PaintLayers);
        PaintInfoData info = new PaintInfoData(hit, BrushSplashedEggVitelline, _lastPoint - (_moveDirection * DistanceMultiplerFromPointOfImpact), (_moveDirection * DistanceMultiplerFromPointOfImpact) * 2f);
        LanleTix.Singleton<PaintManager>.Me.Paint(info);
    }
    private const float WaitingTimeForSpawnProtein = 0.1f;
    private const float DistanceMultiplerFromPointOfImpact = 2f;

    private void DrawStainOnContactPoint(ContactPoint contact, BrushData brushData)
    {
        LanleTix.Singleton<PaintManager>.Me.CreateStainParticles(
                    GetStainSpawnPosition(contact.point, contact.normal), 
                    -contact.normal, 
                    brushData, 
                    ParticlesType.Fluid,
                    false);
    }

    private Vector3 GetStainSpawnPosition(Vector3 collisionPosition, Vector3 colisionNormal)
    {
        // With contact (0,0,0), normal (0,1,0) and pivot 0.15, the stain spawns at (0,0.15,0) and
        // is directed along -normal into the surface.
        return collisionPosition + colisionNormal * DrawStainPositionPivot;
    }
}
