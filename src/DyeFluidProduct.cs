/*
 * Makes an endlessly pourable dye whose color the player can change when isCustomizable is set.
 * Start gives the object its own copy of originalBrushData, makes sure a particle VFX exists, and
 * hooks that copy into the Brush under it. SetColor then pushes a new color into stats, the copy,
 * the transporter and the particles, so it depends on Start having run. OnDestroy destroys the
 * copy.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class DyeFluidProduct : InfiniteFluidProduct
{
    [SerializeField] private bool isCustomizable;
    [SerializeField] private BrushData originalBrushData;

    private BrushData BrushDataInstance { get; set; }
    private Brush CachedBrush { get; set; }

    public override void Update()
    {
        base.Update();

        // The picker opens only on the frame the special action is pressed while this very object
        // is the hovered clickable, and it starts from the current stats color.
        if (isCustomizable && Game.KitchenServices.KitchenInput.hoveredClickable == this
         && Game.Input.SpecialAction.GetButtonDown(true, "DLC_CC_UI_clrpcksetup"))
        {
            Game.UIFacade.ShowColorPicker(stats.color, SetColor);
        }

        if (Player.Me.ActiveMovable == this && Game.KitchenServices.KitchenInput.hoveredClickable is Baking.CakeCoveringDispenser)
        {
            Game.Input.LeftClick.GetButtonDown(true, "DLC_CC_UI_pourDye");
        }
    }

    public override ISavePack SaveYourself()
    {
        return new DyeFluidProductSave().Set(this);
    }

    [System.Serializable]
    private class DyeFluidProductSave : ProductSave
    {
       
    }

    public void SetColor(Color color)
    {
        stats.color = color;
        BrushDataInstance.BrushColor = color;
        virtualProductTransporter.SetProductsColor(color);
        VFXController.SetupParticleSystemColor(color);
    }

    protected override void Start()
    {
        base.Start();

        if (!isCustomizable)
        {
            return;
        }

        BrushDataInstance = Instantiate(originalBrushData);
        BrushDataInstance.BrushColor = stats.color;

        // The particle system is created here only when the base class didn't supply one, and the
        // transporter is given it as well.
        if (VFXController == null)
        {
            ParticleSystem particleSystem = QualityManager.Me.CreateParticle(VFXParticleType, partSpawnPoint);
            VFXController = particleSystem.GetComponent<QualityVFXController>();
            virtualProductTransporter.SetParticleSystem(particleSystem);
        }
        CachedBrush = VFXController.GetComponentInChildren<Brush>();
        CachedBrush.Data = BrushDataInstance;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (BrushDataInstance != null)
        {
            Destroy(BrushDataInstance);
        }
    }
}
