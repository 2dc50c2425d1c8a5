/*
 * Manages one cake slot inside a baking form. It turns dough poured by the player into a Cake
 * sized from the form's configured width, depth and height, keeps that cake seated at the spawn
 * point and registered with the thermal sensor, and hands it back when picked. Init must run
 * before any capacity property is read, because each of them looks up the form definition by
 * formType and formID. Clicks and hover go first through the paired input component, which calls
 * back here; the fallback forwards to an enclosing Clickable found in Awake. A saved cake is
 * restored by matching its GlobalId in ApplySave.
 */
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;

namespace Baking
{
public class BakingFormDoughSlot : Clickable, IRangeMultiSelectable
{
    [Header("Dough Baking Form")]
    [SerializeField] private int id;
    /// <summary>
    /// When set, dough is accepted only into an empty slot, as a whole-form cake created in one go;
    /// otherwise dough is added layer by layer.
    /// </summary>
    [SerializeField] private bool requireWholeDoughFillAtOnce;
    [SerializeField] private Transform cakeSpawnPosition;
    [SerializeField] private BakingThermalSensor thermalBakingSensor;
    [SerializeField] private BakingFormDoughSlotInputComponent inputComponent;
    [SerializeField] private string fillFormSlotSound;
    [SerializeField] private string takeCakeFromFormSound;

    /// <summary>
    /// Thickness of one normal dough take. It is multiplied by the form's base area, so a 20 x 10
    /// cm base with 0.010 cm gives 2 units per click.
    /// </summary>
    [SerializeField] private float doughTakeHeightCentimeters = 0.010f;

    protected int formID;
    protected FormType formType;
    /// <summary>
    /// Maximum tilt, in degrees, between the slot's up axis and world up for any fill or pick; see
    /// IsValidAngle.
    /// </summary>
    private const float BakingFormValidAngle = 45f;
    public int ID => id;

    public float CurrentCakeCentimetersHeight => CurrentCake != null ? CurrentCake.CentimetersHeight : 0;
    public bool HasCakeInstance => CurrentCake != null;

    public Cake CurrentCake { get; private set; }
    /// <summary>
    /// When true, InteractWithDough refuses dough and the input component skips its fallback click
    /// callback.
    /// </summary>
    public bool DoughInsertionBlocked { get; set; }
    public Transform CakeSpawnPosition => cakeSpawnPosition;
    public bool AllowPickToContainer { get; set; }
    public float FormPortionMaxCount => Game.Configurations.Baking.FormDefinitions.GetFormMaxPortionCount(formType, formID);
    public float FormMaximumHeightCentimeters => Game.Configurations.Baking.FormDefinitions.GetFormMaxHeight(formType, formID);
    private float FormWidthInCenitmeters => Game.Configurations.Baking.FormDefinitions.GetFormWidth(formType, formID);
    private float FormDepthInCenitmeters => Game.Configurations.Baking.FormDefinitions.GetFormDepth(formType, formID);
    private float FormBaseSquare => FormDepthInCenitmeters * FormWidthInCenitmeters;
    /// <summary>
    /// Capacity in cubic centimetres, compared directly with the cake's MillilitersVolume (1 ml = 1
    /// cm³). Example: a 20 x 10 base with 5 cm height gives 1000.
    /// </summary>
    public float FormMaxVolume => FormMaximumHeightCentimeters * FormBaseSquare;
    private float DoughTakeHeightCentimeters => doughTakeHeightCentimeters;
    private bool RequireWholeDoughFillAtOnce => requireWholeDoughFillAtOnce;
    private BakingThermalSensor ThermalBakingSensor => thermalBakingSensor;
    private BakingFormDoughSlotInputComponent InputComponent => inputComponent;
    private BakingFormDoughSlotCollection SlotCollection { get; set; }
    private Clickable OwnerClickable { get; set; }
    /// <summary>
    /// Set in Awake; a non-Dummy form type here turns off range multi-select for this slot.
    /// </summary>
    public IBakingForm OwnerContainerBakingForm { get; set; }

    //--------------------------------------------------------------------

    public void ApplySave(BakingFormDoughSlotSave bakingFormDoughSlotSave)
    {
        // -1 is the empty marker that BakingFormDoughSlotSave writes for a slot without a cake.
        if (bakingFormDoughSlotSave.bakingFormDoughSlotCakeID == -1)
        {
            return;
        }

        // Without the object container no cake can be looked up, so restoring is skipped.
        if (Game.KitchenServices?.ObjectContainer == null)
        {
            return;
        }

        var cakes = Game.KitchenServices.ObjectContainer.GetObjects<Cake>(false);
        // Every cake is checked with no early exit, so if several share the ID the last one wins.
        foreach (var cake in cakes)
        {
            if (cake.GlobalId == bakingFormDoughSlotSave.bakingFormDoughSlotCakeID)
            {
                CurrentCake = cake;
                // Parents the cake through MovableBackup rather than SetParent as SetCake does,
                // then snaps it to the spawn point.
                CurrentCake.GetComponent<MovableBackup>().Attach(transform);
                CurrentCake.transform.position = CakeSpawnPosition.transform.position;
                CurrentCake.transform.rotation = CakeSpawnPosition.transform.rotation;
                CurrentCake.SetIsInForm(this);
                CurrentCake.DeactivateAnyInteraction();
                this.ThermalBakingSensor.SetBakeable(CurrentCake);
            }
        }
    }

    //--------------------------------------------------------------------

    public override void OnRightClick()
    {
        // The input component decides whether the click is consumed. The lambda is the fallback:
        // it forwards to the enclosing Clickable when there is one, so the click acts on the whole
        // form.
        InputComponent.OnRightClick(() =>
                                    {
                                        if (OwnerClickable != null)
                                        {
                                            OwnerClickable.OnRightClick();
                                        }
                                        else
                                        {
                                            base.OnRightClick();
                                        }
                                    });
    }

    public override void OnLeftClick()
    {
        InputComponent.OnLeftClick(() =>
                                   {
                                       if (OwnerClickable != null)
                                       {
                                           OwnerClickable.OnLeftClick();
                                       }
                                       else
                                       {
                                           base.OnLeftClick();
                                       }
                                   });
    }

    public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
    {
        // The input component filters repeated hover events and handles range selection; the
        // callback then runs the base hover and toggles the hover display.
        InputComponent.OnHover(over, beforeClick, lookForRange,
                               (_over, _beforeClick, _lookForRange) =>
                               {
                                   base.OnHover(over, beforeClick, true);
                                   if (over)
                                   {
                                       shouldDisplayOnHover = true;
                                       StartCoroutine(DisplayOnHover(0f));
                                   }
                                   else
                                   {
                                       shouldDisplayOnHover = false;
                                   }
                               });
    }

    protected override void sendInfoToHoverWindow()
    {
        CS.GUI.GUIKitchen.Me.hoverWindow.Show(this);
    }

    //--------------------------------------------------------------------

    public void Init(FormType formType, int formID)
    {
        this.formType = formType;
        this.formID = formID;
    }

    public void SetCake(Cake cake)
    {
        // A slot holds at most one cake; a second cake passed in is ignored.
        if (CurrentCake != null)
        {
            return;
        }

        CurrentCake = cake;
        CurrentCake.SetIsInForm(this);
        CurrentCake.DeactivateAnyInteraction();
        // Parenting to the spawn point keeps the cake moving with the form; position and rotation
        // are then set explicitly in world space.
        CurrentCake.transform.SetParent(cakeSpawnPosition.transform, false);
        CurrentCake.transform.position = cakeSpawnPosition.transform.position;
        CurrentCake.transform.rotation = cakeSpawnPosition.transform.rotation;
        // Registers the cake with the thermal sensor so it bakes while in the slot.
        this.ThermalBakingSensor.SetBakeable(CurrentCake);
    }

    public override void Awake()
    {
        base.Awake();
        SlotCollection = GetComponentInParent<BakingFormDoughSlotCollection>();
        // GetComponentInParent includes the object itself, so the search starts at the parent to
        // avoid finding this slot as its own owner.
        OwnerClickable = transform.parent != null ? transform.parent.GetComponentInParent<Clickable>() : null;
        OwnerContainerBakingForm = GetComponentInParent<IBakingForm>();
    }

    public void PickCurrentCakeToContainer()
    {
        // Does nothing when the slot is empty or tilted past 45°. The only difference from
        // PickCurrentCakeToPlayerHand is the fourth argument to Pick, false here and true there.
        if (CurrentCake != null && IsValidAngle())
        {
            ActionsManager.Me.Pick(CurrentCake, null, null, false, false);
        }
    }

    public void PickCurrentCakeToPlayerHand()
    {
        if (CurrentCake != null && IsValidAngle())
        {
            ActionsManager.Me.Pick(CurrentCake, null, null, true, false);
        }
    }

    /// <summary>
    /// Returns false when insertion is blocked, the slot is tilted, or a whole-fill slot already
    /// holds a cake. Once those checks pass it returns true and plays the fill sound, whether or
    /// not ingredients actually moved.
    /// </summary>
    public bool InteractWithDough(IRawDough rawDough, bool useMaximalDoughCount = false)
    {
        if (DoughInsertionBlocked)
        {
            return false;
        }

        if (!IsValidAngle())
        {
            return false;
        }

        if (RequireWholeDoughFillAtOnce)
        {
            if (CurrentCake == null)
            {
                TryCreateWholeCakeAtOnce(rawDough);
            }
            else
            {
                return false;
            }
        }
        else
        {
            TryAddIngredientsToCake(rawDough, useMaximalDoughCount);
        }

        if (!string.IsNullOrEmpty(fillFormSlotSound))
        {
            MasterAudio.PlaySound3DAtTransformAndForget(fillFormSlotSound, transform);
        }

        if (CurrentCake != null)
        {
            // The filling value is recomputed after each change so that it matches the cake's
            // current contents against this form.
            CurrentCake.FillingValue = CurrentCake.CalculateFillingValue(this);
        }

        return true;
    }

    /// <summary>
    /// False for an empty slot. The input component uses this to let a click through even while
    /// dough is held.
    /// </summary>
    public bool IsCurrentCakeOfMaximumHeight()
    {
        if (CurrentCake == null)
        {
            return false;
        }

        return CurrentCake.CentimetersHeight >= FormMaximumHeightCentimeters;
    }

    public Cake PickCurrentCake()
    {
        if (CurrentCake != null)
        {
            CurrentCake.GetComponent<MovableBackup>()?.Detach();
            // The reference is copied before CurrentCake is cleared so that it can still be
            // returned.
            var cake = CurrentCake;
            CurrentCake.SetIsInForm(null);
            CurrentCake.ActivateInteraction();
            CurrentCake = null;
            this.ThermalBakingSensor.SetBakeable(null);

            if (!string.IsNullOrEmpty(takeCakeFromFormSound))
            {
                MasterAudio.PlaySound3DAtTransformAndForget(takeCakeFromFormSound, transform);
            }

            // Forces hover off so that the display for the now empty slot is cleared.
            OnHover(false, false);

            return cake;
        }

        return null;
    }

    /// <summary>
    /// Creates the cake first if needed, then scales every ingredient by one factor so the total
    /// fits the remaining space. Example: with 300 free and ingredients summing 600, the proportion
    /// is 0.5 and each amount is halved. A total of zero gives an infinite ratio, which Clamp01
    /// turns into 1.
    /// </summary>
    public void AddIngredients(Dictionary<int, float> ingredients)
    {
        TryCreateCake();

        float formHeight = FormBaseSquare * FormMaximumHeightCentimeters;
        float cakeVolume = CurrentCake.MillilitersVolume;
        // The clamp keeps the free space non-negative if the cake already exceeds the form.
        float availableVolumne = Mathf.Clamp(formHeight - cakeVolume, 0, float.MaxValue);

        if (availableVolumne <= 0)
        {
            return;
        }

        var ingredientsFiltered = new Dictionary<int, float>();
        float ingredientsVolume = ingredients.Sum(element => element.Value);
        float proportion = Mathf.Clamp01(availableVolumne / ingredientsVolume);

        foreach (var ingredient in ingredients)
        {
            ingredientsFiltered.Add(ingredient.Key, ingredient.Value * proportion);
        }

        AddIngredientsToCurrentCake(ingredientsFiltered);
        CurrentCake.FillingValue = CurrentCake.CalculateFillingValue(this);
    }

    /// <summary>
    /// Lets the collection budget dough across slots. A whole-fill slot needs the full form volume;
    /// any other slot reports its remaining free space, which is the full capacity when it is
    /// empty.
    /// </summary>
    public float CalculateSingleDoughInteractionVolume()
    {
        if (requireWholeDoughFillAtOnce)
        {
            return FormMaxVolume;
        }

        float formHeight = FormBaseSquare * FormMaximumHeightCentimeters;
        float cakeVolume = CurrentCake != null ? CurrentCake.MillilitersVolume : 0;
        return Mathf.Clamp(formHeight - cakeVolume, 0, float.MaxValue);
    }

    public bool CanRangeMultiSelectStateWise(IMovable otherMovable = null)
    {
        // Slots inside a real form refuse range multi-select; only slots with no owner form, or a
        // Dummy one, can join it.
        if (OwnerContainerBakingForm != null &&
            OwnerContainerBakingForm.FormType != FormType.Dummy)
        {
            return false;
        }

        return InputComponent.CanRangeMultiSelect();
    }

    public bool CanRangeMultiSelectTypeWise(IMovable otherMovable = null)
    {
        return true;
    }

    public bool IsValidAngle()
    {
        // Example: a slot tilted 30° passes and one tilted 50° fails.
        return Vector3.Angle(Vector3.up, transform.up) < BakingFormValidAngle;
    }

    //--------------------------------------------------------------------

    private void TryCreateWholeCakeAtOnce(IRawDough rawDough)
    {
        // Nothing happens if the dough can't fill the whole form.
        if (!CakeHelpers.HasEnoughIngredientsToCreateWholeFormCake(formType, formID, rawDough))
        {
            return;
        }
        var cakeCreationData =
            new CakeHelpers.CakeCreationData(formType, formID, rawDough, cakeSpawnPosition.position,
                                             cakeSpawnPosition.rotation,
                                             cakeSpawnPosition);
        if (CakeHelpers.CreateWholeFormCake(cakeCreationData, out Cake cake))
        {
            SetCake(cake);
        }
    }

    private void TryAddIngredientsToCake(IRawDough rawDough, bool useMaximalDoughCount =false)
    {
        // Volume of one layer: base area times take height.
        float doughHeightVolume = FormBaseSquare * DoughTakeHeightCentimeters;

        if (CurrentCake == null)
        {
            // First pour into an empty slot. A maximal pour asks the dough for a full form's
            // volume; otherwise it asks for one layer.
            if (useMaximalDoughCount)
            {
                float formHeightVolume = FormBaseSquare * FormMaximumHeightCentimeters;
                AddIngredientsToCurrentCake(rawDough.SubtractVolume(formHeightVolume));
            }
            else
            {
                AddIngredientsToCurrentCake(rawDough.SubtractVolume(doughHeightVolume));
            }
        }
        else
        {
            float formHeight = FormBaseSquare * FormMaximumHeightCentimeters;
            float cakeVolume = CurrentCake.MillilitersVolume;
            float availableVolume = Mathf.Clamp(formHeight - cakeVolume, 0, float.MaxValue);

            // Takes all the remaining space when a layer would overflow it or when the pour is
            // maximal; otherwise one layer. Example: 1 free with a layer of 2 takes 1.
            if (doughHeightVolume > availableVolume || useMaximalDoughCount)
            {
                AddIngredientsToCurrentCake(rawDough.SubtractVolume(availableVolume));
            }
            else
            {
                AddIngredientsToCurrentCake(rawDough.SubtractVolume(doughHeightVolume));
            }
        }
    }

    private void AddIngredientsToCurrentCake(Dictionary<int, float> ingredients)
    {
        TryCreateCake();
        CakeHelpers.AddIngredientsToCake(CurrentCake, ingredients);
        // Notifies baking service listeners after each addition; the null checks skip this when
        // the service or its events are missing.
        Game.Services.GetService<BakingService>()?.OthersEvents?.NotifyDoughOrBatterAddedToForm();
    }

    private void TryCreateCake()
    {
        // Spawns a cake from the form's cake ID and sizes it with the form's dimensions, preferred
        // time, hashtag and portion count before seating it.
        if (CurrentCake == null)
        {
            var cake = CakeHelpers.CreateCake(Game.Configurations.Baking.FormDefinitions.GetCakeId(formType, formID),
                                              CakeSpawnPosition.position, CakeSpawnPosition.rotation,
                                              AssetBundleType.DUMMY);
            cake.Initialize(FormWidthInCenitmeters, FormDepthInCenitmeters, FormMaximumHeightCentimeters,
                            Game.Configurations.Baking.FormDefinitions.GetFormPreferredTime(formType, formID),
                            Game.Configurations.Baking.FormDefinitions.GetFormHashtag(formType, formID), FormPortionMaxCount);
            SetCake(cake);
        }
    }
}
}
