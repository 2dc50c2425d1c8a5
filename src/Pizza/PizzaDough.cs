/*
 * Represents a movable lump of pizza dough. Its ingredient amounts, recipe and state live in a
 * PizzaDoughStats object, and its size is an integer volume level. Hovering drives decoration
 * entry and dough splitting, and a click goes either to a decoration spot or to the context
 * strategy controller. Splitting destroys this object and makes new doughs through the
 * PizzaGenerator service. Awake, SetPizzaDoughStats and loading all end in UpdateVisuals, which
 * replaces the dough material and its tint, and the nested save class stores the stats and volume
 * level.
 */
using BehaviorDesigner.Runtime.Tasks;
using CS.GUI;
using DG.Tweening;
using Newtonsoft.Json;
using Pizza.Decoration;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Pizza
{
    public class PizzaDough : DummyMovable, PizzaDecorationEntryProvider, IRangeMultiSelectable
    {
        /// <summary>
        /// Size step of the dough; a split lowers this dough by one level and gives the held dough
        /// one more, and a held dough at level 3 cannot take more.
        /// </summary>
        public int VolumeLevel { get; set; } = 3;
        /// <summary>
        /// Starts as a Perfect dough with no ingredients until SetPizzaDoughStats or a load
        /// replaces it.
        /// </summary>
        public PizzaDoughStats PizzaDoughStats { get; private set; } = new PizzaDoughStats(new Dictionary<int, float>(), PizzaDoughState.Perfect);

        [SerializeField] private MeshRenderer doughMeshRenderer;
        [SerializeField] private Transform scalingParent;

        /// <summary>
        /// Looks the volume level up in the configured level-to-mass table, giving 0 when the
        /// config or that level is missing.
        /// </summary>
        public float GetMass => PizzaDoughExtensions.GetDoughVolumeFromVolumeLevel(VolumeLevel);
        private string ColorDoughPropertyName => Game.Configurations.Pizza.PizzaGenerator.ColorDoughShaderVariableName;

        /// <summary>
        /// Material put on the renderer by the last UpdateVisualMaterials call; it is destroyed
        /// before a new one replaces it.
        /// </summary>
        private Material DoughMaterialInstance { get; set; }
        /// <summary>
        /// Uses an as-cast, so this is null whenever the stats hold their ingredients in some other
        /// dictionary type.
        /// </summary>
        public Dictionary<int, float> DoughIngredients => this.PizzaDoughStats.Ingredients as Dictionary<int, float>;

        public static string pizzaSizeKeySufix = "DLC_PizzaSize_";

        public PizzaDecorationEntrySystemType DecorationEntryType => PizzaDecorationEntrySystemType.RollingPin;

        protected override void sendInfoToHoverWindow() => GUIKitchen.Me.hoverWindow.Show(this);

        public override void OnMoveEnd(SpawnPoint to, Vector3 offset)
        {
            // Sets the rigidbody to the in-hand or on-table kinematic setting for the destination
            // before the base class finishes the move.
            bool tolnhand = to.InHand;
            PhysicsController.MoveRigidbody.IsKinematicExtended(tolnhand ? PhysicsController.kinematicInHand : PhysicsController.kinematicOnTable);
            base.OnMoveEnd(to, offset);
        }

        public override void Awake()
        {
            base.Awake();
            UpdateVisuals();
        }

        public override void Update()
        {
            if (IsHovered)
            {
                // Decoration entry needs the dough on an interactable decoration spot and empty
                // hands; SpecialAction then picks the dough up through the base click.
                if (CanEnterDecoration(out PizzaDecorationSpot decorationSpot) && Player.Me.ActiveMovable == null)
                {
                    Game.Input.LeftClick.GetButtonDown(true, PizzaDecorationStand.standEnterLocID);
                    if (Game.Input.SpecialAction.GetButtonDown(true, "tut_pickup")) base.OnLeftClick();
                }

                // Return right after splitting, because SplitDoughToPlayerHand has destroyed this
                // dough; the base Update is skipped while hovered in any case.
                if (CanSplitDoughToPlayerHand() && Game.Input.SortPrevious.GetButtonDown(true, "tut_split_dough"))
                {
                    SplitDoughToPlayerHand();
                    return;
                }
            }
            else
            {
                base.Update();
            }
        }

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            // A dough attached to whatever the player holds always reports unhovered and does not
            // pass hover on to its neighbours.
            if (IsAttachedToMovableInHand)
            {
                base.OnHover(false, false, false);
                return;
            }

            if (!IsMoving)
            {
                IKitchenInputService kitchenInput = Game.KitchenServices.KitchenInput;

                // Skips repeat calls when the hover state is unchanged and this is already the
                // last hovered object.
                if (IsHovered == over && kitchenInput.LastHovered == this) return;

                base.OnHover(over, beforeClick);

                // With range hovering on, the dough that began or ended the hover passes the same
                // state to movables within hoverRange; they get LookForRange false so they do not
                // pass it on again.
                if (kitchenInput.hoverRange > 0 && ((over && kitchenInput.CurrentHovered == this) || (!over && kitchenInput.LastHovered == this)) && LookForRange)
                {
                    var movables = base.GetMovablesInRange(this, kitchenInput.hoverRange, kitchenInput.HoverAllTypes, false);
                    kitchenInput.hoveredRangeClickables = movables.Cast<Clickable>().ToList();
                    foreach (var m in kitchenInput.hoveredRangeClickables)
                    {
                        m.OnHover(over, beforeClick, false);
                    }
                }
            }
        }

        /// <summary>
        /// Splitting needs a proper dough; with empty hands any such dough can be split, while a
        /// held dough must be below level 3 and either share this recipe or have matching
        /// ingredients per PizzaHelpers.
        /// </summary>
        private bool CanSplitDoughToPlayerHand()
        {
            if (!this.PizzaDoughStats.IsPizzaDough) return false;
            if (Player.Me.ActiveMovable == null) return true;
            if (Player.Me.ActiveMovable is PizzaDough otherDough)
            {
                if (otherDough == null || otherDough.VolumeLevel == 3)
                {
                    return false;
                }
                else
                {
                    if (this.DoughsAreFromTheSameRecipe(this, otherDough, false)) return true;
                    return PizzaHelpers.CompareDoughIngredients(this, otherDough);
                }
            }
            return false;
        }

        private bool DoughsAreFromTheSameRecipe(PizzaDough dough1, PizzaDough dough2, bool includeHomeMadeDough)
        {
            // With includeHomeMadeDough false, a match needs equal IDs and this dough's RecipeID
            // other than -1, so two home-made doughs do not match here.
            if (dough1 == null || dough2 == null) return false;
            return dough1.PizzaDoughStats.RecipeID == dough2.PizzaDoughStats.RecipeID &&
                (includeHomeMadeDough || this.PizzaDoughStats.RecipeID != -1);
        }

        private void SplitDoughToPlayerHand()
        {
            if (!this.CanSplitDoughToPlayerHand()) return;

            PizzaGenerator pizzaGenerator = Game.Services.GetService<PizzaService>().PizzaGenerator;

            PizzaDough doughInHand = Player.Me.ActiveMovable as PizzaDough;

            int currentVolLevel = this.VolumeLevel;
            int doughInHandVolLevel = doughInHand?.VolumeLevel ?? 0; // lvl 0 is just for completenes - ActiveMovable must be PizzaDough in order to call this method

            Dictionary<int, float> resultDough = new Dictionary<int, float>();
            Dictionary<int, float> remainingDough = new Dictionary<int, float>();
            // The multiplier equals 1/level, so one level's share is taken off: level 3 with 90 of
            // an ingredient gives 30 to the result and leaves 60.
            float splitDoughResultMultiplier = 1 - ((currentVolLevel - 1f) / currentVolLevel);

            foreach (var ingredient in DoughIngredients)
            {
                // result
                float resultIngredientAmount = ingredient.Value * splitDoughResultMultiplier;
                resultDough.Add(ingredient.Key, resultIngredientAmount);

                // remaining
                remainingDough.Add(ingredient.Key, ingredient.Value - resultIngredientAmount);
            }

            // The old spawn point is kept so the smaller leftover dough can be registered there in
            // place of this one.
            SpawnPoint previousOwner = this.OwnerSpawnPoint;
            previousOwner?.UnregisterMovable(this, false);
            GameObject.Destroy(this.gameObject);

            // A level 1 dough is used up entirely; otherwise a dough one level smaller is made
            // from the leftover amounts at this position.
            if (currentVolLevel > 1)
            {
                PizzaDough dough = pizzaGenerator.GenerateDough(remainingDough, currentVolLevel - 1, this.PizzaDoughStats.IsDangerous);
                dough.transform.position = this.transform.position;
                previousOwner?.RegisterMovable(dough);
            }

            // The held dough's amounts are added to the split share, then it is thrown and
            // destroyed so one combined dough can take its place.
            if (doughInHand != null)
            {
                foreach (var ingredient in doughInHand.DoughIngredients)
                {
                    resultDough[ingredient.Key] += ingredient.Value;
                }
                ActionsManager.Me.Throw(doughInHand);
                GameObject.Destroy(doughInHand.gameObject);
            }

            PizzaDough resultPizzaDough;
            // Same-recipe doughs are rebuilt from the recipe ID and other mixes from the summed
            // amounts; either way the level is the held level plus one, so a held level 1 becomes
            // 2 and empty hands give 1.
            if (DoughsAreFromTheSameRecipe(this, doughInHand, false))
            {
               resultPizzaDough = pizzaGenerator.GenerateDough(this.PizzaDoughStats.RecipeID, doughInHandVolLevel + 1, this.PizzaDoughStats.IsDangerous);
            }
            else
            {
                resultPizzaDough = pizzaGenerator.GenerateDough(resultDough, doughInHandVolLevel + 1, this.PizzaDoughStats.IsDangerous);
            }
            resultPizzaDough.transform.position = Player.Me.MainSpawnPoint.transform.position;
            ActionsManager.Me.Move(resultPizzaDough, Player.Me.MainSpawnPoint);
        }

        private bool CanEnterDecoration(out PizzaDecorationSpot spot)
        {
            // Succeeds only when the owning spawn point is a PizzaDecorationSpot that allows
            // interaction right now, and hands that spot back.
            spot = null;
            if (OwnerSpawnPoint != null)
            {
                PizzaDecorationSpot decorationSpot;
                if ((decorationSpot = this.OwnerSpawnPoint as PizzaDecorationSpot) != null && decorationSpot.CanInteract())
                {
                    spot = decorationSpot;
                    return true;
                }
            }
            return false;
        }

        public override void OnLeftClick()
        {
            // On a usable decoration spot, a click enters decoration with the rolling-pin entry
            // type only when hands are empty, and never falls through to the context menu.
            if (CanEnterDecoration(out PizzaDecorationSpot decorationSpot))
            {
                if (Player.Me.ActiveMovable == null) decorationSpot.TriggerInteraction(DecorationEntryType);
                return;
            }

            if (!CanBeClicked || IsAttachedToMovableInHand) return;
            var contextData = base.gameObject.GetComponent<ContextObjectData>();
            ContextStrategyController.Me.Execute(null, contextData);
        }

        public void SetPizzaDoughStats(PizzaDoughStats pizzaDoughStats)
        {
            // Null stats are logged and ignored, so the dough keeps its previous stats and
            // visuals.
            if (pizzaDoughStats == null)
            {
                Debug.LogError("PizzaDoughStats is Null");
                return;
            }
            
            this.PizzaDoughStats = pizzaDoughStats;
            this.UpdateVisuals();
        }

        private void UpdateVisuals()
        {
            UpdateVisualMaterials();
        }

        private void UpdateVisualMaterials()
        {
            // destroy old material
            if (DoughMaterialInstance != null)
            {
                Destroy(DoughMaterialInstance);
            }

            // With null stats or DoughType the old material is only destroyed; the tint is written
            // to the new material only when the dough type allows colour changes.
            if (this.PizzaDoughStats != null && this.PizzaDoughStats.DoughType != null)
            {
                // instantiate new material
                DoughMaterialInstance = Game.Services.GetService<PizzaService>().PizzaGenerator.GetDoughMaterial(this.PizzaDoughStats.DoughType);
                doughMeshRenderer.sharedMaterial = DoughMaterialInstance;
                if (this.CanChangeDoughColor())
                {
                    doughMeshRenderer.sharedMaterial.SetColor(ColorDoughPropertyName, GetDoughColor());
                }
            }
        }

        public bool CanChangeDoughColor()
        {
            return this.PizzaDoughStats.CanChangeColor();
        }

        public Color GetDoughColor()
        {
            // When the colour is blocked, the current material's own colour is returned, so a
            // material must already be on the renderer.
            if (!this.CanChangeDoughColor()) return doughMeshRenderer.sharedMaterial.GetColor(ColorDoughPropertyName);
            return this.PizzaDoughStats.GetColor();
        }

        public Color GetPizzaColor()
        {
            if (this.CanChangeDoughColor()) return this.PizzaDoughStats.GetColor();

            // Blocked types read the colour from the pizza material for this type and volume
            // level, and fall back to the stats colour if there is none.
            var material = Game.Services.GetService<PizzaService>().PizzaGenerator.GetPizzaMaterial(this.PizzaDoughStats.DoughType, this.VolumeLevel);
            if (material != null)
                return material.GetColor(Game.Configurations.Pizza.PizzaGenerator.ColorPizzaShaderVariableName);
            else
                return this.PizzaDoughStats.GetColor();
        }

        public override MovableSave SaveMovable()
        {
            return new PizzaDoughSave().Set(this);
        }

        [Serializable]
        public class PizzaDoughSave : DummySave
        {
            [JsonProperty]
            private PizzaDoughStats pizzaDoughStats;

            [JsonProperty]
            private int volumeLevel;

            public override MovableSave Set(IMovable movable)
            {
                var result = base.Set(movable);
                PizzaDough dough = (PizzaDough)movable;
                this.pizzaDoughStats = dough.PizzaDoughStats;
                this.volumeLevel = dough.VolumeLevel;
                return result;
            }

            public override IMovable AfterLoadMovable()
            {
                // The properties are set directly, not through SetPizzaDoughStats, so the visuals
                // are refreshed here.
                var dough = (PizzaDough)base.AfterLoadMovable();
                dough.PizzaDoughStats = this.pizzaDoughStats;
                dough.VolumeLevel = this.volumeLevel;
                dough.UpdateVisuals();
                return dough;
            }
        }

        public bool CanRangeMultiSelectStateWise(IMovable otherMovable = null)
        {
            return true;
        }

        public bool CanRangeMultiSelectTypeWise(IMovable otherMovable = null)
        {
            // Only doughs of the same DoughType can join a range selection; a null argument is
            // accepted, and any other movable type is rejected.
            if (otherMovable is PizzaDough dough)
            {
                return this.PizzaDoughStats.DoughType == dough.PizzaDoughStats.DoughType;
            }
            return otherMovable == null;
        }
    }
}
