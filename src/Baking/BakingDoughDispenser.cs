/*
 * Keeps a store of raw dough, up to maximumVolume milliliters, and turns it into whole-form cakes
 * shaped by whatever attachment sits on its attachment spawn point. Dough comes in three ways:
 * left-clicking the dispenser while holding raw dough, pressing the fill button while carrying the
 * dispenser over hovered raw dough, and virtual product spheres hitting it. Every path ends in the
 * single BakingDoughDispenserRawDough instance, whose volume drives the fill state, piece counts
 * and baking parameters. Attaching, detaching and cake production wait on animation callbacks from
 * the visuals controller before they change objects or return results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CS.GUI;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using WanzyeeStudio;
using WanzyeeStudio.Json;
using LanleTix;

namespace Baking
{
    public class BakingDoughDispenser : MovableTool, IVirtualSphereHitHandler
    {
        /// <summary>
        /// Capacity in milliliters, used by the fill checks, the fill ratio and the clamping of
        /// every addition.
        /// </summary>
        [SerializeField] private float maximumVolume;
        /// <summary>
        /// The movable registered here is what CurrentAttachment reads, so registration is what
        /// makes an attachment count as attached.
        /// </summary>
        [SerializeField] private SpawnPoint attachementSpawnPoint;
        /// <summary>
        /// Hovered dough is moved here before its ingredients are taken.
        /// </summary>
        [SerializeField] private SpawnPoint doughSpawnPoint;
        [SerializeField] private Transform cakeSpawnPosition;
        [SerializeField] private Transform batterPourPosition;
        [SerializeField] private BakingDoughDispenserVisuals visualsController;
        /// <summary>
        /// The colliders IsSphereHitColliderValid accepts for sphere hits.
        /// </summary>
        [SerializeField] private List<Collider> virtualSphereHitValidColliders;

        /// <summary>
        /// The one dough store; saves read its ingredients and loads refill it through
        /// AddIngredients.
        /// </summary>
        private BakingDoughDispenserRawDough currentRawDough = new BakingDoughDispenserRawDough();

        public bool HasAttachment => CurrentAttachment != null;

        public bool IsEmpty => CurrentRawDough.MillilitersVolume == 0;

        /// <summary>
        /// Uses exact float equality, so it is true only when the stored volume equals
        /// maximumVolume exactly.
        /// </summary>
        public bool IsFull => CurrentRawDough.MillilitersVolume == maximumVolume;

        public float DoughMilliliters => CurrentRawDough.MillilitersVolume;

        /// <summary>
        /// A 0 to 1 ratio that the visuals use as the vertical scale of the dough mesh; for
        /// example, 250 ml in a 1000 ml dispenser gives 0.25.
        /// </summary>
        public float DoughFillPercentage => CurrentRawDough.MillilitersVolume / maximumVolume;

        /// <summary>
        /// -1 and FormType.Container are what callers get when there is no attachment.
        /// </summary>
        public int CurrentFormID => CurrentAttachment == null ? -1 : CurrentAttachment.DoughFormID;

        public FormType CurrentFormType => CurrentAttachment == null ? FormType.Container : CurrentAttachment.DoughFormType;

        public Transform BatterPourPosition => batterPourPosition;

        public IReadOnlyDictionary<int, float> CurrentRawDoughIngredients => currentRawDough.DoughIngredients;

        /// <summary>
        /// Null when the spawn point holds nothing or holds a movable that does not implement the
        /// attachment interface.
        /// </summary>
        public IBakingDoughDispenserAttachment CurrentAttachment => attachementSpawnPoint.spawn as IBakingDoughDispenserAttachment;

        /// <summary>
        /// True only while the move in SetAttachment runs. The default attachment setter checks it
        /// so it does not start a second setup.
        /// </summary>
        public bool IsSettingAttachment { get; private set; }

        private IRawDough CurrentRawDough => currentRawDough;

        /// <summary>
        /// Acts only when the dispenser is not full and the player holds raw dough. Clicks are
        /// disabled and the cover opens. After defaultSpeedMod seconds the dough is transferred,
        /// the cover closes and clicks are enabled again, so the delayed action must always reach
        /// EnableClick.
        /// </summary>
        public override void OnLeftClick()
        {
            base.OnLeftClick();

            if (!IsFull && Player.Me.ActiveMovable is IRawDough rawDough)
            {
                Game.KitchenServices.KitchenInput.DisableClick();
                OpenCover();

                Game.Coroutines.StartWaitForSeconds(() =>
                {
                    TryAddDoughToDispenser(rawDough);

                    CloseCover();
                    Game.KitchenServices.KitchenInput.EnableClick();
                }, ActionsManager.Me.defaultSpeedMod);
            }
        }

        public override MovableSave SaveMovable()
        {
            return new BakingDoughDispenserSave().Set(this);
        }

        public void EmptyContent()
        {
            currentRawDough.Clear();
        }

        /// <summary>
        /// Scales the stored ingredient mix to the volume of one whole form while keeping its
        /// proportions. For example, {1: 300, 2: 100} has a sum of 400, and a 200 ml form gives {1:
        /// 150, 2: 50}. Returns null if there is no attachment or no matching form definition.
        /// </summary>
        public BakingParameters GetCakeBakingParameters()
        {
            if (CurrentAttachment != null)
            {
                FormDefinition formDefined = Game.Configurations.Baking.FormDefinitions.GetFormDefinition(CurrentAttachment.DoughFormType, CurrentAttachment.DoughFormID);

                if (formDefined == null) return null;

                float volume = CakeHelpers.CalculateWholeFormCakeVolume(CurrentAttachment.DoughFormType, CurrentAttachment.DoughFormID);
                var targetIngredients = new Dictionary<int, float>();
                float currentIngredientsVolumeSum = CurrentRawDoughIngredients.Sum(element => element.Value);

                foreach (var element in CurrentRawDoughIngredients)
                {
                    var ratio = (CurrentRawDoughIngredients[element.Key] / currentIngredientsVolumeSum);
                    targetIngredients.Add(element.Key, ratio * volume);
                }

                return CakeHelpers.CalculateCakeBakingParameters(targetIngredients, formDefined.FormMaxHeight, formDefined.FormPrefferedBaingTime, 1);
            }

            return null;
        }

        /// <summary>
        /// Registers the dispenser for saving and gives the visuals their back-reference, which
        /// their per-frame fill-mesh update needs.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            Game.SaveLoadManager.RegisterToSave(this);
            visualsController.SetOwner(this);
        }

        /// <summary>
        /// Counts whole cakes only: 950 ml with a 300 ml form gives floor(3.17) = 3.
        /// </summary>
        public int CalculatePiecesCanProduce()
        {
            if (CurrentAttachment == null)
            {
                return 0;
            }

            float cakeVolume = CakeHelpers.CalculateWholeFormCakeVolume(CurrentAttachment.DoughFormType, CurrentAttachment.DoughFormID);

            return Mathf.FloorToInt(CurrentRawDough.MillilitersVolume / cakeVolume);
        }

        /// <summary>
        /// Clamps the incoming final volume to the remaining capacity before storing. For example,
        /// with a 1000 ml capacity, 900 ml held and 250 ml incoming, only 100 ml is stored, and the
        /// raw dough scales every ingredient amount by the same factor. Save loading also uses this
        /// method.
        /// </summary>
        public void AddIngredients(IReadOnlyDictionary<int, float> ingredients)
        {
            float doughVolume = DoughStats.CalculateFinalVolume(ingredients);

            if (doughVolume + currentRawDough.MillilitersVolume > maximumVolume)
            {
                doughVolume = maximumVolume - currentRawDough.MillilitersVolume;
            }

            currentRawDough.AddIngredients(ingredients, doughVolume);
        }

        public bool CanProduceCake()
        {
            if (CurrentAttachment == null) return false;

            return CakeHelpers.HasEnoughIngredientsToCreateWholeFormCake(CurrentFormType, CurrentFormID, CurrentRawDough);
        }

        /// <summary>
        /// When no cake can be made, the callback gets null at once. Otherwise the creation data,
        /// which includes the spawn pose, is captured first, and the cake is built only once the
        /// produce animation reaches its finished state.
        /// </summary>
        public void ProduceCake(Action<Cake> finishedCallback)
        {
            if (CanProduceCake() == false)
            {
                finishedCallback?.Invoke(null);
                return;
            }

            var cakeCreationData = new CakeHelpers.CakeCreationData(CurrentFormType, CurrentFormID, CurrentRawDough, cakeSpawnPosition.position, cakeSpawnPosition.rotation, null);

            visualsController.PlayProduceCake(() =>
            {
                var cake = CakeHelpers.CreateWholeFormCake(cakeCreationData);
                finishedCallback.Invoke(cake);
            });
        }

        /// <summary>
        /// Attaches without moving or animating, as used after loading. Registering on the spawn
        /// point is what lets CurrentAttachment return the attachment; AttachmentSet then locks its
        /// physics.
        /// </summary>
        public void SetAttachmentImmediate(IBakingDoughDispenserAttachment attachment)
        {
            attachment.gameObject.transform.position = attachementSpawnPoint.transform.position;
            attachementSpawnPoint.gameObject.transform.rotation = attachment.GetMoveEndRotation(attachementSpawnPoint);
            attachementSpawnPoint.RegisterMovable(attachment);

            AttachmentSet(attachment);
        }

        /// <summary>
        /// Parents the attachment with its local transform reset, makes it kinematic, turns off
        /// gravity and disables its colliders, so it moves with the dispenser instead of simulating
        /// on its own.
        /// </summary>
        private void AttachmentSet(IBakingDoughDispenserAttachment attachment)
        {
            attachment.gameObject.transform.SetParentResetLocal(attachementSpawnPoint.transform);
            attachment.PhysicsController.MoveRigidbody.isKinematic = true;
            attachment.PhysicsController.MoveRigidbody.useGravity = false;
            attachment.PhysicsController.colliders.ForEach(element => element.enabled = false);
        }

        /// <summary>
        /// Does nothing if an attachment is already present. IsSettingAttachment is cleared in both
        /// the success and the failure callback of the move. On success the physics is locked
        /// before the attach animation plays, and only then is finishedCallback run.
        /// </summary>
        public void SetAttachment(IBakingDoughDispenserAttachment attachment, Action finishedCallback)
        {
            if (CurrentAttachment != null) return;

            IsSettingAttachment = true;
            ActionsManager.Me.Move(attachment, attachementSpawnPoint, () =>
            {
                IsSettingAttachment = false;

                AttachmentSet(attachment);
                visualsController.PlaySetupAttachment(() => finishedCallback?.Invoke());
            }, () =>
            {
                IsSettingAttachment = false;
            });
        }

        /// <summary>
        /// The callback gets null when nothing is attached. Otherwise, after the detach animation,
        /// the attachment is unparented and its colliders, non-kinematic body and gravity are
        /// restored, which reverses AttachmentSet.
        /// </summary>
        public void RemoveCurrentAttachment(Action<IBakingDoughDispenserAttachment> finishedCallback)
        {
            if (CurrentAttachment == null)
            {
                finishedCallback?.Invoke(null);
                return;
            }

            visualsController.PlayRemoveAttachment(() =>
            {
                var attachment = CurrentAttachment;

                CurrentAttachment.gameObject.transform.SetParent(null);
                CurrentAttachment.PhysicsController.colliders.ForEach(element => element.enabled = true);
                CurrentAttachment.PhysicsController.MoveRigidbody.isKinematic = false;
                CurrentAttachment.PhysicsController.MoveRigidbody.useGravity = true;

                finishedCallback?.Invoke(CurrentAttachment);
            });
        }

        public void OpenCover()
        {
            visualsController.PlayOpenCover();
        }

        public void CloseCover()
        {
            visualsController.PlayCloseCover();
        }

        /// <summary>
        /// Builds one ingredient map from the sphere. A mixture product is split into its fluid
        /// ingredients for sphere.quantity, and any other product adds value × quantity under its
        /// own ID. For example, a value of 0.5 and a quantity of 20 give 10. Amounts for the same
        /// ID are summed, and the total then goes through the capacity clamp in AddIngredients.
        /// </summary>
        public void OnVirtualProductSphereHit(VirtualProductSphereTrigger sphere)
        {
            ReportDelta(sphere);

            var ingredientsToAdd = new Dictionary<int, float>();

            foreach (var kv in sphere.virtualProducts)
            {
                if (kv.Key.productID == Constants.Me.fluidInfos.MixtureID)
                {
                    foreach (var ingredient in kv.Key.GetFluidIngredients(sphere.quantity))
                    {
                        AddOrIncreaseValue(ingredientsToAdd, ingredient.Key, ingredient.Value);
                    }
                }
                else
                {
                    AddOrIncreaseValue(ingredientsToAdd, kv.Key.productID, kv.Value * sphere.quantity);
                }
            }

            AddIngredients(ingredientsToAdd);
        }

        public bool IsSphereHitColliderValid(Collider collider)
        {
            return virtualSphereHitValidColliders.Contains(collider);
        }

        protected override void sendInfoToHoverWindow()
        {
            GUIKitchen.Me.hoverWindow.Show(this);
        }

        /// <summary>
        /// Reports only when the sphere's owner and its ownerTransporter are set, and it reports
        /// the product ID with the largest value in the sphere.
        /// </summary>
        private void ReportDelta(VirtualProductSphereTrigger sphere)
        {
            if (sphere.Owner && sphere.Owner.ownerTransporter)
            {
                var delta = sphere.virtualProducts.OrderByDescending(x => x.Value).First().Key.productID;
                GUIKitchen.Me.pouring.ReportPouring(this, delta);
            }
        }

        /// <summary>
        /// Runs every frame from Update. If the dispenser is in the player's hand over raw dough
        /// and the fill button is pressed, the dough is moved into the dispenser and absorbed.
        /// </summary>
        private void HandleInput()
        {
            if (!IsFull && Game.KitchenServices.KitchenInput.IsInPlayerHand(this))
            {
                if (Game.KitchenServices.KitchenInput.CurrentHovered is IRawDough rawDough)
                {
                    if (rawDough is IMovable movableDough && PressedFillButton())
                    {
                        OpenCover();

                        ActionsManager.Me.Move(movableDough, doughSpawnPoint, () =>
                        {
                            TakeRawDoughIngredients(rawDough);
                            CloseCover();
                        });
                    }

                    // Returning here keeps the second check from running while raw dough is
                    // hovered with the dispenser in hand.
                    return;
                }
            }

            if (!IsFull && Game.KitchenServices.KitchenInput.CurrentHovered == this && Player.Me.ActiveMovable is IRawDough)
            {
                PressedFillButton();
            }
        }

        private bool PressedFillButton()
        {
            return Game.Input.LeftClick.GetButton(true, "DLC_CC_UI_filldghdspr");
        }

        /// <summary>
        /// Removes the source dough's whole volume, and AddIngredients then limits what is stored
        /// to the remaining capacity.
        /// </summary>
        private void TakeRawDoughIngredients(IRawDough rawDough)
        {
            var ingredientsToAdd = rawDough.SubtractVolume(rawDough.MillilitersVolume);
            AddIngredients(ingredientsToAdd);
        }

        /// <summary>
        /// Takes only what fits. For example, with a 1000 ml capacity, 700 ml held and a 500 ml
        /// source, 300 ml is removed and the source keeps 200 ml.
        /// </summary>
        private void TryAddDoughToDispenser(IRawDough rawDough)
        {
            float volumeLeft = maximumVolume - currentRawDough.MillilitersVolume;
            float removedVolume = Mathf.Min(rawDough.MillilitersVolume, volumeLeft);
            var addedIngredients = rawDough.SubtractVolume(removedVolume);

            currentRawDough.AddIngredients(addedIngredients, removedVolume);
        }

        /// <summary>
        /// Merges repeated ingredient IDs by adding their amounts.
        /// </summary>
        private void AddOrIncreaseValue(Dictionary<int, float> dictionary, int key, float value)
        {
            if (!dictionary.ContainsKey(key))
            {
                dictionary.Add(key, value);
            }
            else
            {
                dictionary[key] += value;
            }
        }

        public override void Update()
        {
            base.Update();
            HandleInput();
        }
    }
}
