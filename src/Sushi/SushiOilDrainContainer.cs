/*
 * A container that drains oil from tempura pieces placed in it, using a paper towel whose
 * remaining uses are counted and shown through swapped textures. SetPaperTowel loads
 * maximumNumberOfSheets sheets worth singleSheetUseCount uses each. Each attached tempura part for
 * which OilDrainTemperaturesDiffer reports true consumes one use, and RemovePaperTowel clears the
 * towel state. Update shows the fill hint and runs the remove-towel context action on the special
 * button. The nested save pack stores the three towel values and restores them through LoadSave
 * once the base load is done.
 */
using UnityEngine;
using System;
using LanleTix;

namespace Sushi
{
    public class SushiOilDrainContainer : Container
    {
        [Header("Sushi Oil Drain Container")] 
        [SerializeField] private int maximumNumberOfSheets;
        [SerializeField] private int singleSheetUseCount;
        [SerializeField] private MeshRenderer paperTowelVisualization;
        [SerializeField] private Material[] paperTowelMaterials;

        /// <summary>
        /// Created in Awake and reused for every texture swap, so SetPaperTowelMaterial relies on
        /// Awake having run.
        /// </summary>
        private MaterialPropertyBlock propertyBlock;

        public bool HasPaperTowel { get; private set; }
        public int PaperTowelRemainingUseCount { get; private set; }
        /// <summary>
        /// Only SetPaperTowel, RemovePaperTowel and loading set the sheet count; draining lowers
        /// only PaperTowelRemainingUseCount.
        /// </summary>
        public int CurrentSheetCount { get; private set; }
        public int MaximumNumberOfSheets => maximumNumberOfSheets;

        public override void Awake()
        {
            base.Awake();
            
            propertyBlock = new MaterialPropertyBlock();
        }

        public override void OnLeftClick()
        {
            // With an empty hand, or any movable other than a paper towel, the base click runs; a
            // paper towel gets through only when the fill strategy allows it.
            if (!Player.Me.ActiveMovable.IsNotNull())
            {
                base.OnLeftClick();
            }
            else if (Player.Me.ActiveMovable is SushiPaperTowel)
            {
                if(SushiFillOilDrainContainerStrategy.CanExecute(Player.Me.ActiveMovable, this))
                    base.OnLeftClick();
            }
            else
            {
                base.OnLeftClick();
            }
        }

        public void RemovePaperTowel()
        {
            // Clearing the counts also makes PartAttached skip draining until a new towel is set.
            CurrentSheetCount = 0;
            PaperTowelRemainingUseCount = 0;
            
            HasPaperTowel = false;
            paperTowelVisualization.gameObject.SetActive(false);
        }

        public void SetPaperTowel()
        {
            HasPaperTowel = true;
            CurrentSheetCount = maximumNumberOfSheets;
            // For example, 2 sheets at 3 uses each start the towel with 6 uses.
            PaperTowelRemainingUseCount = CurrentSheetCount * singleSheetUseCount;
            
            paperTowelVisualization.gameObject.SetActive(true);
            SetPaperTowelMaterial();
        }

        protected override bool PartAttached(ProductPart productPart)
        {
            var attached = base.PartAttached(productPart);

            // A failed attachment, or a towel that is used up or absent, returns the base result
            // unchanged.
            if (!attached || PaperTowelRemainingUseCount <= 0)
            {
                return attached;
            }
            
            var tempura = productPart.GetComponent<SushiProductTempura>();
            if (tempura != null && tempura.HasTempura)
            {
                TryDrainOil(productPart, tempura);
            }
            
            // Attachment succeeded, so true is returned whether or not oil was drained.
            return true;
        }

        private void TryDrainOil(ProductPart productPart, SushiProductTempura sushiProductTempura)
        {
            // The averages of both thermal goodness types are compared with the tempura's drained
            // values before any use is consumed.
            var fryingTemperature = productPart.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalFrying);
            var deepFryingTemperature = productPart.stats.thermalGoodness.GetAverageValue(GoodnesType.ThermalDeepFrying);

            // When the tempura reports no difference, nothing changes and no use is consumed.
            if(!sushiProductTempura.OilDrainTemperaturesDiffer(fryingTemperature, deepFryingTemperature))
            {
                return;
            }

            sushiProductTempura.SetOilDrained(fryingTemperature, deepFryingTemperature);
            PaperTowelRemainingUseCount--;
            SetPaperTowelMaterial();
        }

        public override void Update()
        {
            base.Update();
            
            var isHovered = Game.KitchenServices.KitchenInput.CurrentHovered == this;

            if (isHovered && SushiFillOilDrainContainerStrategy.CanExecute(Player.Me.ActiveMovable, this))
            {
                Game.Input.LeftClick.ShowUIHint("DLC_Sushi_fillOilDrainContainer");
            }
                
            // The remove action runs the context strategy with this container's ContextObjectData
            // as both source and target.
            if (isHovered && SushiRemovePaperTowelStrategy.CanExecute(Player.Me.ActiveMovable, this) && Game.Input.SpecialAction.GetButtonDown(true, "DLC_Sushi_removePaperTowel"))
            {
                var targetObject = gameObject.GetComponent<ContextObjectData>();
                ContextStrategyController.Me.Execute(targetObject, targetObject);
            }
        }

        private void SetPaperTowelMaterial()
        {
            // At zero uses the material is not touched, so an exhausted towel keeps its last
            // texture and stays visible.
            if(PaperTowelRemainingUseCount <= 0)
                return;
            
            // The level is remaining uses divided by uses per sheet, rounded with halves going to
            // even. For example, 5 uses at 3 per sheet gives 1.67, which rounds to 2. Levels run
            // from 0 to maximumNumberOfSheets, so paperTowelMaterials needs that many plus one
            // entries.
            var paperTowelUsageLevel = Mathf.RoundToInt((float)PaperTowelRemainingUseCount / singleSheetUseCount);
            var selectedPaperTowelMaterial = paperTowelMaterials[paperTowelUsageLevel];

            // Only these four textures are copied from the chosen material into the property
            // block; the renderer's own material stays assigned.
            propertyBlock.SetTexture("_MainTex", selectedPaperTowelMaterial.GetTexture("_MainTex"));
            propertyBlock.SetTexture("_MetallicGlossMap", selectedPaperTowelMaterial.GetTexture("_MetallicGlossMap"));
            propertyBlock.SetTexture("_BumpMap", selectedPaperTowelMaterial.GetTexture("_BumpMap"));
            propertyBlock.SetTexture("_OcclusionMap", selectedPaperTowelMaterial.GetTexture("_OcclusionMap"));

            paperTowelVisualization.SetPropertyBlock(propertyBlock);
        }

        private void LoadSave(OilDrainerSavePack save)
        {
            // Values are restored directly rather than through SetPaperTowel, so a partly used
            // towel keeps its saved counts.
            HasPaperTowel = save.hasPaperTowel;
            PaperTowelRemainingUseCount = save.paperTowelRemainingUseCount;
            CurrentSheetCount = save.currentSheetCount;
            
            paperTowelVisualization.gameObject.SetActive(HasPaperTowel);
            SetPaperTowelMaterial();
        }

        public override ISavePack SaveYourself()
        {
            return new OilDrainerSavePack().Set(this);
        }

        [Serializable]
        private class OilDrainerSavePack : ContainerSave
        {
            public bool hasPaperTowel;
            public int paperTowelRemainingUseCount;
            public int currentSheetCount;
            
            public override MovableSave Set(IMovable movable)
            {
                base.Set(movable);

                // The cast throws if this pack is given any movable other than a
                // SushiOilDrainContainer.
                var oilDrainContainter = (SushiOilDrainContainer)movable;
                hasPaperTowel = oilDrainContainter.HasPaperTowel;
                paperTowelRemainingUseCount = oilDrainContainter.PaperTowelRemainingUseCount;
                currentSheetCount = oilDrainContainter.CurrentSheetCount;
                
                return this;
            }

            public override IMovable AfterLoadMovable()
            {
                // The base load rebuilds the container before the towel state is applied to it.
                var movable = base.AfterLoadMovable();
                var oilDrainContainer = (SushiOilDrainContainer)movable;
                oilDrainContainer.LoadSave(this);
                
                return movable;
            }
        }
    }
}
