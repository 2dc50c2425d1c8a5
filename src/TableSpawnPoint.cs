/*
 * A spawn point for table, cupboard and floor surfaces that places a held movable at the hovered
 * spot and plays a put-down sound for it. A click first checks floor permission, then asks
 * ActionsManager to predict a collision, and only a clear prediction drops the item and runs the
 * base click. Registration runs the base logic, then PlaySound. On cupboard tables PlaySound looks
 * up the movable's type in SoundActions and calls that type's handler. Each handler plays the
 * item's custom put-down sound when it has one, and otherwise picks a fixed sound by type or id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;

public class TableSpawnPoint : SpawnPoint
{
    /// <summary>
    /// Height above the hovered hit point used as the starting y of MoveOffset, before it is halved
    /// or the renderer's half-height is added.
    /// </summary>
    [SerializeField]
    private float baseVerticalOffset = .1f;
    /// <summary>
    /// Chooses behaviour: Floor refuses items whose CanPutOnFloor is false, and only Cupboard plays
    /// put-down sounds.
    /// </summary>
    public TableType tableType;

    /// <summary>
    /// When set, items other than ProductPart sit at half of baseVerticalOffset with no renderer
    /// height added; product parts still take the renderer branch.
    /// </summary>
    [SerializeField]
    private bool shouldMoveOffsetBeCloseToTheSurface;

    /// <summary>
    /// Silences the put-down sound in RegisterMovable only; the static PlaySound does not check it.
    /// </summary>
    [Header("Sounds")]
    public bool SoundIsBlocked;

    /// <summary>
    /// One sound handler per movable type. PlaySound matches a key when the runtime type equals it
    /// or derives from it. It stops at the first match in the dictionary's enumeration order, so a
    /// type deriving from several keys gets only one handler.
    /// </summary>
    public static readonly Dictionary<Type, Action<IMovable>> SoundActions = new()
    {
        {typeof(Container), ContainerSound},
        {typeof(BurnPart), BurnPartSound},
        {typeof(GrillSkewer), SkewerSound},
        {typeof(DummyMovable), DummyMovableSound},
        {typeof(Sponge), SpongeSound},
        {typeof(InfiniteFluidProduct), InfiniteFluidProductSound},
        {typeof(ProductPart), ProductPartSound},
        {typeof(CannedInfiniteSpawnProduct), CannedInfiniteSpawnProduct},
        {typeof(InfiniteSpawnProduct), InfiniteSpawnProductSound},
        {typeof(Pizza.InfiniteLooseProductDispenser), InfiniteLooseProductDispenserSound},
        {typeof(InfiniteProduct), InfiniteProductSound},
        {typeof(MovableTool), MovableToolSound},
        {typeof(CannedProduct), CannedProductSound},
    };

    /// <summary>
    /// Item ids compared with the id field of containers and dummy movables in the sound handlers
    /// below.
    /// </summary>
    private const int id_paellaPan = 16;
    private const int id_genericPan = 0;
    private const int id_grillPan = 3;
    private const int id_smallPot = 1;
    private const int id_bigPot = 18;
    private const int id_bakeTray = 11;
    private const int id_cuttingBoard = 21;
    private const int id_basket = 14;
    private const int id_kneadingContainer = 40;
    private const int id_pizzaPlateBig = 4001;
    private const int id_pizzaPlateMedium = 4002;
    private const int id_pizzaPlateSmall = 4003;
    private const int id_pizzaJug = 4000;
    private const int id_pizzaBasket = 4004;
    private const int id_pipette = 23;
    private const int id_gas = 10;
    private const int id_extingusiher = 9;
    private const int id_television = 916;
    private const int id_kneadingToolBeater = 2004;
    private const int id_kneadingToolHook = 2005;
    private const int id_kneadingToolWhisk = 2006;
    private const int id_pizzaGNContainer = 4010;
    private const int id_pizzaTable = 4160;
    private const int id_basketball = 5506;
    private const int id_shoeL = 5515;
    private const int id_shoeR = 5516;
    private const int id_rat_lure = 5351;
    private const int id_armadillo_lure = 5352;
    private const int id_vulture_lure = 5353;
    private const int id_endgame = 5506;
    private const int id_skewer = 5010;
    private const int id_handBlender = 13;
    private const int id_pizzaPeel = 4005;

    public override void RegisterMovable(IMovable toRegister, bool copy = false, bool pay = false, bool playSound = true, bool fromSave = false)
    {
        base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
        // Both the caller's flag and SoundIsBlocked must allow the sound; PlaySound then adds the
        // Cupboard check.
        if (playSound && !SoundIsBlocked)
        {
            PlaySound(tableType, toRegister);
        }

        // spawn is cleared on every registration, after the base call and any sound.
        spawn = null;
    }

    public override Vector3 MoveOffset(IMovable movable)
    {
        // Starts from the vector between the table's pivot and the point under the cursor, so the
        // item lands where the player is pointing rather than at the pivot.
        Vector3 offset = -(transform.position - Game.KitchenServices.KitchenInput.hoveredHitPoint);

        Renderer mainRenderer = movable.PhysicsController.CurrentRenderer;
        // The hit point's height is discarded and the item's height comes from baseVerticalOffset
        // alone. Example: 0.1 becomes 0.05 in the close-to-surface case, or 0.1 plus a renderer
        // half-height of 0.25 gives 0.35.
        offset.y = baseVerticalOffset;

        if (shouldMoveOffsetBeCloseToTheSurface && movable is not ProductPart)
        {
            offset.y /= 2f;
        }
        else if (mainRenderer != null)
        {
            offset.y += mainRenderer.bounds.extents.y;
        }

        // InverseTransformDirection applies only the table's rotation, not its position or scale,
        // so the result is expressed along the table's local axes.
        return transform.InverseTransformDirection(offset);
    }

    public override void OnLeftClick()
    {
        // The item the player is holding; it may be null, in which case the floor check is skipped
        // and OnDrop is not called.
        IMovable what = Player.Me.MainSpawnPoint.spawn;
        if (tableType == TableType.Floor && what != null && !what.CanPutOnFloor)
        {
            return;
        }

        // Only a false result, meaning no collision is predicted, lets the drop go ahead; OnDrop
        // is called before the base click.
        Singleton<ActionsManager>.Me.PredictCollision(what, this, value =>
        {
            if (!value)
            {
                if (what != null)
                {
                    what.OnDrop(this);
                }

                base.OnLeftClick();
            }
        });
    }

    public override void Update()
    {
        base.Update();
        // The put hint is shown only while this point is hovered and the player holds something it
        // will take.
        if (IsHovered && Player.Me.ActiveMovable != null)
        {
            if (tableType == TableType.Floor && !Player.Me.ActiveMovable.CanPutOnFloor)
            {
                return;
            }

            // Rifles never get the put hint on a table.
            if (Player.Me.ActiveMovable is Shelter.Rifle)
            {
                return;
            }

            Game.Input.LeftClick.GetButtonDown(true, "tut_put");
        }
    }

    public static void PlaySound(TableType tableType, IMovable im)
    {
        // Only Cupboard tables make a sound; None and Floor are silent.
        if (tableType == TableType.Cupboard)
        {
            // Keys are copied to an array before the loop. The match tests the exact type or a
            // base class, so a subclass of Sponge still uses SpongeSound.
            foreach (var key in SoundActions.Keys.ToArray())
            {
                if (im.GetType().IsSubclassOf(key)
                    || im.GetType().Equals(key))
                {
                    SoundActions[key](im);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Plays only the tool's custom sound, with its own delay; a tool without one is silent.
    /// </summary>
    private static void MovableToolSound(IMovable im)
    {
        MovableTool tool = im as MovableTool;
        if (tool == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(tool.CustomPutDownSound))
        {
            MasterAudio.PlaySound3DAtTransform(tool.CustomPutDownSound, tool.transform, delaySoundTime: tool.CustomPutDownSoundDelay);
        }
    }

    /// <summary>
    /// A custom sound wins and returns early. Otherwise the id picks a sound, with breakable
    /// containers, then ids 2100 to 2147, then a plain default as fallbacks.
    /// </summary>
    private static void ContainerSound(IMovable im)
    {
        Container container = im as Container;
        if (container == null)
        {
            return;
        }
        if (!string.IsNullOrEmpty(container.CustomPutDownSound))
        {
            MasterAudio.PlaySound3DAtTransform(container.CustomPutDownSound, container.transform,
                delaySoundTime: container.CustomPutDownSoundDelay);
            return;
        }

        switch (container.id)
        {
            case id_smallPot:
            case id_bakeTray:
            case id_bigPot:
                MasterAudio.PlaySound3DAtTransform("PotOnTable", container.transform, volumePercentage: 1f, delaySoundTime: 0.1f);
                break;
            case id_paellaPan:
                MasterAudio.PlaySound3DAtTransform("PanOnTable", container.transform, volumePercentage: 1f, variationName: "SFX_Pan_Put", delaySoundTime: 0.1f);
                break;
            case id_genericPan:
                MasterAudio.PlaySound3DAtTransform("PanOnTable", container.transform, volumePercentage: 1f, variationName: "SFX_Paella_Put", delaySoundTime: 0.1f);
                break;
            case id_grillPan:
                MasterAudio.PlaySound3DAtTransform("PanOnTable", container.transform, variationName: "SFX_Grillpan_Put", delaySoundTime: 0.1f);
                break;
            case id_cuttingBoard:
                MasterAudio.PlaySound3DAtTransform("CuttingBoardPut", container.transform, delaySoundTime: 0.15f);
                break;
            case id_basket:
                MasterAudio.PlaySound3DAtTransform("FryerBasketPut", container.transform, delaySoundTime: 0.05f);
                break;
            case id_kneadingContainer:
                MasterAudio.PlaySound3DAtTransform("KneadingContainerPhysics", container.transform, delaySoundTime: 0.05f);
                break;
            case id_pizzaPlateBig:
            case id_pizzaPlateMedium:
            case id_pizzaPlateSmall:
                MasterAudio.PlaySound3DAtTransform("PlateOnTable", container.transform, delaySoundTime: 0.07f);
                break;
            case id_pizzaJug:
                MasterAudio.PlaySound3DAtTransform("jug_putdown", container.transform, delaySoundTime: 0.12f);
                break;
            case id_pizzaBasket:
                MasterAudio.PlaySound3DAtTransform("basket_putdown", container.transform, delaySoundTime: 0.1f);
                break;
            case id_pipette:
                MasterAudio.PlaySound3DAtTransform("Pipette_Put_Down", container.transform, delaySoundTime: 0.1f);
                break;
            default:
                // Breakability is checked before the id range. A breakable container with id 2120
                // plays PlateOnTable, while a non-breakable one with id 2120 plays Pot_Hit1.
                if (container.PhysicsController.CanBreak)
                {
                    MasterAudio.PlaySound3DAtTransform("PlateOnTable", container.transform, delaySoundTime: 0.07f);
                }
                else if (container.id >= 2100 && container.id <= 2147)
                {
                    MasterAudio.PlaySound3DAtTransform("Pot_Hit1", container.transform, delaySoundTime: 0.1f);
                }
                else
                {
                    // This plain fallback plays with no delay, unlike the other cases.
                    MasterAudio.PlaySound3DAtTransform("DefaultOnTable", container.transform);
                }

                break;
        }
    }

    /// <summary>
    /// When reached through PlaySound, a BurnPart key has matched, so the cast yields a BurnPart.
    /// </summary>
    private static void BurnPartSound(IMovable im)
    {
        BurnPart burnPart = im as BurnPart;
        MasterAudio.PlaySound3DAtTransform("GasPut", burnPart.transform, delaySoundTime: 0.1f);
    }

    /// <summary>
    /// Same pattern as BurnPartSound; the sound name is shared with the skewer id case in
    /// DummyMovableSound.
    /// </summary>
    private static void SkewerSound(IMovable im)
    {
        GrillSkewer burnPart = im as GrillSkewer;
        MasterAudio.PlaySound3DAtTransform("Skewer_Put_Down", burnPart.transform, delaySoundTime: 0.1f);
    }

    /// <summary>
    /// Plain table sound with a 0.1 second delay; returns silently when the cast fails.
    /// </summary>
    private static void CannedInfiniteSpawnProduct(IMovable im)
    {
        var product = im as CannedInfiniteSpawnProduct;
        if (product == null)
        {
            return;
        }

        MasterAudio.PlaySound3DAtTransform("DefaultOnTable", product.transform, delaySoundTime: 0.1f);
    }

    /// <summary>
    /// Order: custom sound, then ids 2100 to 2147 inclusive, then the id switch. None of the switch
    /// ids fall inside that range, so the range check never hides a case.
    /// </summary>
    private static void DummyMovableSound(IMovable im)
    {
        DummyMovable dummyMovable = im as DummyMovable;
        if (dummyMovable == null)
        {
            return;
        }
        if (!string.IsNullOrEmpty(dummyMovable.CustomPutDownSound))
        {
            MasterAudio.PlaySound3DAtTransform(dummyMovable.CustomPutDownSound, dummyMovable.transform,
                delaySoundTime: dummyMovable.CustomPutDownSoundDelay);
        }
        else if (dummyMovable.id >= 2100 && dummyMovable.id <= 2147)
        {
            MasterAudio.PlaySound3DAtTransform("Pot_Hit1", dummyMovable.transform, delaySoundTime: 0.1f);
        }
        else
        {
            // Several ids share one sound: the three kneading tools use RegisterKneadingTool and
            // the three lures use Decoy_Put_Down. Unmatched ids get DefaultOnTable.
            switch (dummyMovable.id)
            {
                case id_extingusiher:
                    MasterAudio.PlaySound3DAtTransform("ExtinguisherPut", dummyMovable.transform);
                    break;
                case id_television:
                    MasterAudio.PlaySound3DAtTransform("TelevisionPut", dummyMovable.transform);
                    break;
                case id_kneadingToolBeater:
                    MasterAudio.PlaySound3DAtTransform("RegisterKneadingTool", dummyMovable.transform);
                    break;
                case id_kneadingToolHook:
                    MasterAudio.PlaySound3DAtTransform("RegisterKneadingTool", dummyMovable.transform);
                    break;
                case id_kneadingToolWhisk:
                    MasterAudio.PlaySound3DAtTransform("RegisterKneadingTool", dummyMovable.transform);
                    break;
                case id_pizzaTable:
                    MasterAudio.PlaySound3DAtTransform("woodentable_putdown", dummyMovable.transform);
                    break;
                case id_pizzaGNContainer:
                    MasterAudio.PlaySound3DAtTransform("container_putdown", dummyMovable.transform, delaySoundTime: 0.1f);
                    break;
                case id_endgame:
                    MasterAudio.PlaySound3DAtTransform("Basketball_Put_Down", dummyMovable.transform, delaySoundTime: 0.1f);
                    break;
                case id_shoeL:
                    MasterAudio.PlaySound3DAtTransform("Shoes_Put_Down", dummyMovable.transform, delaySoundTime: 0.1f);
                    break;
                case id_shoeR:
                    MasterAudio.PlaySound3DAtTransform("Shoe_Put_Down", dummyMovable.transform, delaySoundTime: 0.1f);
                    break;
                case id_rat_lure:
                    MasterAudio.PlaySound3DAtTransform("Decoy_Put_Down", dummyMovable.transform, delaySoundTime: 0.1f);
                    break;
                case id_armadillo_lure:
                    MasterAudio.PlaySound3DAtTransform("Decoy_Put_Down", dummyMovable.transform, delaySoundTime: 0.1f);
                    break;
                case id_vulture_lure:
                    MasterAudio.PlaySound3DAtTransform("Decoy_Put_Down", dummyMovable.transform, delaySoundTime: 0.1f);
                    break;
                case id_skewer:
                    MasterAudio.PlaySound3DAtTransform("Skewer_Put_Down", dummyMovable.transform, delaySoundTime: 0.1f);
                    break;
                default:
                    MasterAudio.PlaySound3DAtTransform("DefaultOnTable", dummyMovable.transform, delaySoundTime: 0.1f);
                    break;
            }
        }
    }

    /// <summary>
    /// When invoked through PlaySound, the type match guarantees a Sponge.
    /// </summary>
    private static void SpongeSound(IMovable im)
    {
        Sponge sp = im as Sponge;
        MasterAudio.PlaySound3DAtTransform("SpongeSplat", sp.transform);
    }

    /// <summary>
    /// The flag only records that the cast succeeded. Priority is custom sound, carton, flour bag,
    /// then BottlePut; the first three use a 0.15 second delay and BottlePut uses 0.1.
    /// </summary>
    private static void InfiniteFluidProductSound(IMovable im)
    {
        InfiniteFluidProduct fluidProduct = im as InfiniteFluidProduct;
        bool haveCustomPutdownSound = fluidProduct != null;
        if (haveCustomPutdownSound && !string.IsNullOrEmpty(fluidProduct.CustomPutDownSound))
        {
            MasterAudio.PlaySound3DAtTransform(fluidProduct.CustomPutDownSound, fluidProduct.transform,
                delaySoundTime: 0.15f);
        }
        else if(haveCustomPutdownSound && fluidProduct.IsCarton)
        {
            MasterAudio.PlaySound3DAtTransform("CartonBottlePut", fluidProduct.transform,
                delaySoundTime: 0.15f);
        }
        else if (haveCustomPutdownSound && fluidProduct.IsFlourBag)
        {
            MasterAudio.PlaySound3DAtTransform("flourbag_putdown",
                fluidProduct.transform, delaySoundTime: 0.15f);
        }
        else
        {
            MasterAudio.PlaySound3DAtTransform("BottlePut", fluidProduct.transform, delaySoundTime: 0.1f);
        }
    }

    /// <summary>
    /// Same bottle sound as the fluid fallback, with a 0.1 second delay.
    /// </summary>
    private static void InfiniteSpawnProductSound(IMovable im)
    {
        var product = im as InfiniteSpawnProduct;
        if (product == null)
        {
            return;
        }

        MasterAudio.PlaySound3DAtTransform("BottlePut", product.transform, delaySoundTime: 0.1f);
    }

    /// <summary>
    /// Uses the flour bag sound with a 0.12 second delay, shorter than the fluid product's flour
    /// bag case.
    /// </summary>
    private static void InfiniteLooseProductDispenserSound(IMovable im)
    {
        var product = im as Pizza.InfiniteLooseProductDispenser;
        if (product == null)
        {
            return;
        }

        MasterAudio.PlaySound3DAtTransform("flourbag_putdown",
            product.transform, delaySoundTime: 0.12f);
    }

    /// <summary>
    /// Plain table sound with a 0.1 second delay.
    /// </summary>
    private static void CannedProductSound(IMovable im)
    {
        var product = im as CannedProduct;
        if (product == null)
        {
            return;
        }

        MasterAudio.PlaySound3DAtTransform("DefaultOnTable", product.transform,
            delaySoundTime: 0.1f);
    }

    private static void ToolsSound(IMovable im)
    {
        Tool tool = im as Tool;
        if (tool == null)
        {
            return;
        }
        if (!string.IsNullOrEmpty(tool.CustomPutDownSound))
        {
            MasterAudio.PlaySound3DAtTransform(tool.CustomPutDownSound, tool.transform);
        }
        else
        {
            switch (tool.id)
            {
                case id_handBlender:
                    MasterAudio.PlaySound3DAtTransform("BlenderPut", tool.transform);
                    break;
                case id_pizzaPeel:
                    MasterAudio.PlaySound3DAtTransform("pizzapeel_putdown_throw", tool.transform);
                    break;
                default:
                    MasterAudio.PlaySound3DAtTransform("DefaultOnTable",
                        tool.transform, delaySoundTime: 0.1f);
                    break;
            }
        }
    }

    /// <summary>
    /// Every product part gets the plain table sound, whatever its ID.
    /// </summary>
    private static void ProductPartSound(IMovable im)
    {
        ProductPart product = im as ProductPart;
        var productId = product.ID;

        MasterAudio.PlaySound3DAtTransform("DefaultOnTable", product.transform,
            delaySoundTime: 0.1f);
    }

    /// <summary>
    /// Uses the pack sound with a 0.12 second delay.
    /// </summary>
    private static void InfiniteProductSound(IMovable im)
    {
        var product = im as InfiniteProduct;
        if (product == null)
        {
            return;
        }

        MasterAudio.PlaySound3DAtTransform("pack_putdown", product.transform,
            delaySoundTime: 0.12f);
    }


    /// <summary>
    /// None and Floor get no put-down sound. Floor also refuses items whose CanPutOnFloor is false,
    /// both on click and for the hint.
    /// </summary>
    public enum TableType
    {
        None,
        Cupboard,
        Floor
    }
}
