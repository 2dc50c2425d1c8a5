/*
 * Holds a recipe component's ordered list of cooking actions, stores that list as JSON inside a
 * Unity-serialized string, and turns the actions into description instructions. ComponentData
 * gives every action the full list and its own index before asking each one for instructions, so
 * container-aware actions such as TransferAction and the helpers in ActionWithTarget can look at
 * the other actions. Actions that move products between containers build result products from
 * their inputs, then either hand them to a nested ProcessAction or mix fluids, and keep the result
 * in a SerializableContainer whose equality rests on a summed hash. ThermalAction simulates
 * heating in fixed 0.1 time steps. The work load and work time overrides add up per-product costs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using LanleTix;
using Assets.Scripts.UI.Editor;

namespace RecipesComponentData
{
    /// <summary>
    /// Unity serializes the public lists and serializedData directly, but the actions list sits in
    /// a field Unity does not serialize. It survives a save and load only through the JSON
    /// callbacks below.
    /// </summary>
    [Serializable]
    public class ComponentData : ISerializationCallbackReceiver
    {
        public List<int> AllIngredients = new List<int>();
        public List<IngredientsAlternative> AlleIngredientsAlternatives = new List<IngredientsAlternative>();
        /// <summary>
        /// Filled by SetPreviousComponentsResults with clones of the given items.
        /// </summary>
        public List<ProductPartStats> PreviousComponentsResults = new List<ProductPartStats>();
       
        [Serializable] public class IngredientsAlternative
        {
            public int baseID;
            public List<int> alternatives = new List<int>();
        }

        /// <summary>
        /// Holds the JSON text of the actions list, the only persisted form of the actions, and is
        /// hidden in the inspector.
        /// </summary>
        [SerializeField] [HideInInspector] protected string serializedData;
        /// <summary>
        /// Global switch read by SerializeData. While it is false, OnBeforeSerialize leaves
        /// serializedData at its last value, so action edits made in the meantime are not written.
        /// </summary>
        public static bool CanSerializeData;

        /// <summary>
        /// Backing list of the component's actions in execution order. Each action's position here
        /// becomes its index in the instruction code, so reordering changes which actions count as
        /// earlier.
        /// </summary>
        List<Action> actionsInternal;
        public List<Action> actions { get { return actionsInternal; } set { actionsInternal = value; } }

        #region SaveReset       
        public event Action<bool> OnCalculateClicked;
        #endregion
        #region InstructionsSetup
        /// <summary>
        /// Editable instruction list; when it is null or empty, GetInstructions refills it from
        /// BaseInstructions.
        /// </summary>
        public List<InstructionPart> CustomInstructions;

        /// <summary>
        /// Rebuilt on every read: the instruction parts of each described action, in action order,
        /// flattened into one new list.
        /// </summary>
        public List<InstructionPart> BaseInstructions
        {
            get
            {
                var result = new List<InstructionPart>();
                var instructionsByAction = GetInstructionsByAction();
                foreach (var instructionAction in instructionsByAction)
                {
                    result.AddRange(instructionAction.InstructionParts);
                }
                return result;
            }
        }

        /// <summary>
        /// Requires actions to be non-null. Pairs each described action's instructions with its
        /// index in actions, skipping IgnoreInDescription actions but keeping the original indices,
        /// so indices can have gaps (0, 2 when action 1 is ignored).
        /// </summary>
        protected List<ComponentInstructions> GetInstructionsByAction()
        {
            // Must run first, because GetInstructions implementations such as TransferAction's
            // read AllActionsInComponent.
            PrepareInstructionsSetup();
            var result = new List<ComponentInstructions>();
            for (int i = 0; i < actions.Count; i++)
            {
                if (actions[i].IgnoreInDescription) continue;

                result.Add(new ComponentInstructions(i, actions[i].GetInstructions()));
            }
            return result;
        }

        /// <summary>
        /// Gives each action a reference to the shared list and its position. IndexOf returns the
        /// first match, so an action object listed twice gets its first index both times.
        /// </summary>
        protected void PrepareInstructionsSetup()
        {
            foreach (Action action in actions)
            {
                action.AllActionsInComponent = this.actions;
                action.ThisActionIndex = this.actions.IndexOf(action);
            }
        }


        /// <summary>
        /// Returns a single string holding the whole component text; overrides may return more
        /// entries.
        /// </summary>
        public virtual List<string> GetDescription()
        {
            return new List<string> { BuildStringFromComponentDescription(GetInstructions())};
        }

        /// <summary>
        /// Concatenates the formatted text of the parts in order; an empty list gives an empty
        /// string.
        /// </summary>
        protected string BuildStringFromComponentDescription(List<InstructionPart> componentInstructionPart)
        {
            var result = new StringBuilder();
            for (int i = 0; i < componentInstructionPart.Count; i++)
            {
                // The last part's AddNewLine is set to false on the part object itself. The change
                // stays on that instance in the list passed in, which is CustomInstructions when
                // called from GetDescription.
                if (i == componentInstructionPart.Count - 1)
                {
                    componentInstructionPart[i].AddNewLine = false;
                }
                result.Append(componentInstructionPart[i].GenerateFormattedText());
            }
            return result.ToString();
        }

        public List<InstructionPart> GetInstructions()
        {
            if (CustomInstructions == null || CustomInstructions.Count == 0)
                ResetCustomInstructions();
            return CustomInstructions;
        }

        /// <summary>
        /// Discards any edits and replaces CustomInstructions with a list freshly built from the
        /// actions.
        /// </summary>
        public virtual void ResetCustomInstructions()
        {
            CustomInstructions = BaseInstructions;
        }
        #endregion

        #region DataUtils
        /// <summary>
        /// Called by Unity before serialization. TypeNameHandling.Auto records each element's
        /// concrete Action subclass where it differs from the declared type, which DeserializeData
        /// needs to recreate the right subclasses.
        /// </summary>
        protected void SerializeData()
        {
            if (actionsInternal == null || !CanSerializeData)
                return;
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings
            {
                TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto,
                Formatting = Newtonsoft.Json.Formatting.Indented
            };
            serializedData = Newtonsoft.Json.JsonConvert.SerializeObject(actionsInternal, settings);                               
        }
        /// <summary>
        /// Replaces actions with a new list read from serializedData, using the same type-name
        /// handling so subclasses come back. Unlike SerializeData, it ignores CanSerializeData.
        /// </summary>
        protected void DeserializeData()
        {
            Newtonsoft.Json.JsonSerializerSettings settings = new Newtonsoft.Json.JsonSerializerSettings
            {
                TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto
            };
            actions = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Action>>(serializedData, settings);                                 
        }


        /// <summary>
        /// Unity calls this after loading the serialized fields, so serializedData is already set
        /// here.
        /// </summary>
        public void OnAfterDeserialize()
        {
            DeserializeData();
        }

        public void OnBeforeSerialize()
        {
            SerializeData();
        }

        /// <summary>
        /// Replaces the stored list contents with a Clone of each given item rather than keeping
        /// the caller's objects.
        /// </summary>
        public void SetPreviousComponentsResults(List<ProductPartStats> results)
        {
            PreviousComponentsResults.Clear();
            foreach (var r in results)
            {
                PreviousComponentsResults.Add(r.Clone());
            }
        }
        #endregion
    }

    /// <summary>
    /// Action that reads from one container and writes to another. PreviousContainers is excluded
    /// from the JSON and is rebuilt by GetPreviousContainers.
    /// </summary>
    public abstract class ActionWithTarget : Action
    {
        public SerializableContainer InputContainer;
        public SerializableContainer ResultContainer;
        [Newtonsoft.Json.JsonIgnore]
        public List<SerializableContainer> PreviousContainers { get; set; }

        /// <summary>
        /// Needs AllActionsInComponent and ThisActionIndex set by PrepareInstructionsSetup.
        /// Collects the ActionWithTarget actions before this one, then keeps a clone of each one's
        /// ResultContainer unless a later one of those earlier actions takes it as InputContainer.
        /// Example: A fills a pan, B takes the pan and fills a bowl, and this is C; A's result
        /// matches B's input and is dropped, so only B's bowl is listed.
        /// </summary>
        protected void GetPreviousContainers()
        {
                PreviousContainers = new List<SerializableContainer>();
                List<ActionWithTarget> targets = new List<ActionWithTarget>();
                for (int i = 0; i < ThisActionIndex; i++)
                {
                    if (AllActionsInComponent[i] is ActionWithTarget)
                    {
                        targets.Add(AllActionsInComponent[i] as ActionWithTarget);
                    }
                }
                for (int i = 0; i < targets.Count; i++)
                {
                    bool isEqual = false;
                    for (int count = i + 1; count < targets.Count; count++)
                    {
                        // Uses SerializableContainer's ==, which compares HashedID, so the
                        // contents must match as well as the ID.
                        if (targets[count].InputContainer==targets[i].ResultContainer)
                        {
                            isEqual = true;
                            break;
                        }
                    }
                    if (!isEqual)
                        PreviousContainers.Add(targets[i].ResultContainer.Clone());
                }           
        }

        public virtual void RefreshActionByIndex(List<Action> previousActions, int mainActionIndex)
        {
            //does nothing yet
        }

        /// <summary>
        /// Rebuilds ResultContainer with the input container's ID and clones of ResultProducts, so
        /// the result container holds copies rather than the product objects the action keeps.
        /// </summary>
        public override void CountResult()
        {
            ResultContainer = new SerializableContainer(InputContainer.ID);
            ResultContainer.partStats = new List<ProductPartStats>();
            foreach (var product in ResultProducts)
            {
                ResultContainer.partStats.Add(product.Clone());
            }
        }

        /// <summary>
        /// A default container struct has a null partStats. This replaces null lists with empty
        /// ones so later loops and HashedID do not hit null.
        /// </summary>
        protected override void CheckForInconsistencies()
        {
            base.CheckForInconsistencies();
            if (InputContainer.partStats == null)
                InputContainer.partStats = new List<ProductPartStats>();
            if (ResultContainer.partStats == null)
                ResultContainer.partStats = new List<ProductPartStats>();
        }
    }

    /// <summary>
    /// Value type: assigning it copies ID and the list reference, so two copies share one partStats
    /// list until Clone makes separate lists.
    /// </summary>
    [Serializable]
    public struct SerializableContainer
    {
        public int ID;
        public List<ProductPartStats> partStats;
        public SerializableContainer(int containerID)
        {
            this.ID = containerID;
            partStats = new List<ProductPartStats>();
        }

        /// <summary>
        /// Computes (37*23+ID)*23 and adds each part's HashedID, so part order does not matter.
        /// Example: ID 2 with no parts gives (851+2)*23 = 19619. Throws if partStats is null.
        /// </summary>
        public int HashedID
        {
            get
            {
                var hash = 37;
                hash = hash * 23 + ID;
                hash = hash * 23;
                for (int i = 0; i < partStats.Count; i++)
                {
                    hash = hash + partStats[i].HashedID;
                }
                return hash;
            }
        }

        /// <summary>
        /// Looks up the localization key built from the container ID.
        /// </summary>
        public string LocalizedName()
        {
            return Localization.Get("container_" + ID);
        }

        public static bool operator ==(SerializableContainer left, SerializableContainer right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(SerializableContainer left, SerializableContainer right)
        {
            return !left.Equals(right);
        }

        /// <summary>
        /// Equality compares only HashedID, so containers with the same ID and the same set of
        /// parts compare equal regardless of order. Both == and != route here.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is SerializableContainer) || obj == null)
                return false;

            SerializableContainer other = (SerializableContainer)obj;

            return (this.HashedID == other.HashedID);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Builds a new list with each part cloned; partStats must be non-null.
        /// </summary>
        public SerializableContainer Clone()
        {
            var result = new SerializableContainer(this.ID);
            foreach (var product in partStats)
            {
                result.partStats.Add(product.Clone());
            }
            return result;
        }
    }

    /// <summary>
    /// Container action that may wrap a nested ProcessAction, which transforms the transferred
    /// products and supplies the work load and work time.
    /// </summary>
    [Serializable]
    public abstract class ActionWithProcess : ActionWithTarget
    {
        public Action ProcessAction;

        /// <summary>
        /// Splits each input into pieces by comparing its quantity with the quantity of its product
        /// group's stats. addedCount is the rounded ratio but at least 1, and each piece gets the
        /// quantity divided by addedCount. Example: 300 against 100 gives 3 pieces of 100; 30
        /// against 100 rounds to 0, so one piece of 30.
        /// </summary>
        public override void CountResult()
        {
            var resultProducts = new List<ProductPartStats>();
            foreach (var inputProduct in InputProducts)
            {
                var prefabStats = AdditionalEditorData.GetProductGroup(inputProduct.productID);
                int addedCount = Mathf.Max(1, Mathf.RoundToInt(inputProduct.quantity / prefabStats.stats.quantity));
                for (int i = 0; i < addedCount; i++)
                {
                    resultProducts.Add(prefabStats.stats.CloneToPartStats(prefabStats.id, prefabStats.type, inputProduct.quantity / addedCount));
                }
            }

            // A ServeAction process is not run; such actions, like those with no process at all,
            // fall through to mixing.
            if (ProcessAction != null && !(ProcessAction is ServeAction))
            {
                RefreshProcessAction(resultProducts);
            }
            else
                TryMixingProducts(resultProducts);
            // Runs last so that ResultContainer is built from the result the chosen branch
            // produced.
            base.CountResult();
        }

        /// <summary>
        /// Returns an empty list when there is no process action or it is hidden from the
        /// description.
        /// </summary>
        public List<InstructionPart> GetProcessActionInstructions()
        {
            var result = new List<InstructionPart>();
            if (ProcessAction != null && !ProcessAction.IgnoreInDescription)
            {
                result = ProcessAction.GetInstructions();
            }
            return result;
        }

        /// <summary>
        /// Feeds the process action the pieces, plus prep work, plus what the input container
        /// already holds; Union drops items that ProductPartStats' equality treats as duplicates.
        /// The process result then becomes this action's result through SetResult.
        /// </summary>
        public void RefreshProcessAction(List<ProductPartStats> products)
        {
            if (ProcessAction != null)
            {
                ProcessAction.SetInput(products.Union(InputPrepWork).Union(InputContainer.partStats).ToList());
                ProcessAction.CountResult();
                SetResult(ProcessAction.ResultProducts);
            }
        }

        /// <summary>
        /// Works on clones of all products. A fluid mixture is made only when there is at least one
        /// liquid and two or more items that are liquid or spice combined; the result is then the
        /// mixture plus the items whose type IsProduct. Example: a liquid plus a spice are mixed,
        /// while a single liquid next to solids is copied through as is.
        /// </summary>
        void TryMixingProducts(List<ProductPartStats> products)
        {
            ResultProducts = new List<ProductPartStats>();

            var allProducts = products.Union(InputPrepWork).Union(InputContainer.partStats).Select(x => x.Clone()).ToList();

            bool containsFluid = allProducts.Any(x => x.type.Is(ProductType.Liquid));
            bool containsMoreThanOneFluidOrSpice = allProducts.Where(x => x.type.Is(ProductType.Liquid) || x.type.Is(ProductType.Spice)).Count() > 1;
            if (containsFluid && containsMoreThanOneFluidOrSpice)
            {
                float waterTemperatureChange;
                var freshMixture = ProductPartStats.PrepareFluid(allProducts, AdditionalEditorData.GetProductGroup(Constants.Me.fluidInfos.MixtureID).stats, out waterTemperatureChange, AdditionalEditorData.GameLogicMode);
                ResultProducts.Add(freshMixture);
                ResultProducts.AddRange(allProducts.Where(x => x.type.IsProduct()));

            }
            else
            {
                ResultProducts.AddRange(allProducts);
            }
        }

        /// <summary>
        /// Starts from the types listed for the input container's ID. If any liquid is among the
        /// container contents, inputs and prep work, every ThermalAction subclass is replaced by
        /// one heating action chosen from the mixed fluid's goodness type: BoilAction for boiling,
        /// FryAction otherwise. Null entries in the list are kept.
        /// </summary>
        public virtual List<Type> GetPossibleContainerActions(List<ProductPartStats> containerProducts)
        {
            var allProducts = containerProducts.Union(InputProducts.Union(InputPrepWork)).ToList();
            List<Type> result = new List<Type>();
            result.AddRange(AdditionalEditorData.ContainersSubactions[InputContainer.ID]);

            if (allProducts.Any(d => d.type.Is(ProductType.Liquid)))
            {
                result.RemoveAll(D => D != null && D.IsSubclassOf(typeof(ThermalAction))); // remove all cooking methods (typeof check is pure antipattern...)
                //temporal variable
                float thermalTimeAdded;
                switch (ProductPartStats.PrepareFluid(allProducts, AdditionalEditorData.GetProductGroup(Constants.Me.fluidInfos.MixtureID).stats, out thermalTimeAdded, AdditionalEditorData.GameLogicMode).FluidGoodnesType)
                {
                    case GoodnesType.ThermalBoiling:
                        result.Add(typeof(BoilAction));
                        break;
                    case GoodnesType.ThermalFrying:
                        result.Add(typeof(FryAction));
                        break;
                    default:
                        result.Add(typeof(FryAction));
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// With a process action, its work load replaces this action's own.
        /// </summary>
        public override float GetWorkLoad()
        {
            if (ProcessAction == null)
            {
                return base.GetWorkLoad();
            }
            return ProcessAction.GetWorkLoad();
        }

        /// <summary>
        /// With a process action, this returns its work time plus a fixed 8, and freeTime comes
        /// from it.
        /// </summary>
        public override float GetWorkTime(out float freeTime)
        {
            if (ProcessAction == null)
            {
                return base.GetWorkTime(out freeTime);
            }
            return ProcessAction.GetWorkTime(out freeTime) + 8f;
        }
    }

    /// <summary>
    /// Moves products into a container and describes that step; it can carry a process action.
    /// </summary>
    public class TransferAction : ActionWithProcess
    {
        [SerializeField] bool ignoreIngredientsInDescription = false;
        [SerializeField] bool transferAll = false;

        public override List<int> AvailableProducts { get { return availableProducts;} 
            set {
                // Keeps only the IDs whose product group type IsProduct for this action, but
                // passes the unfiltered list to the process action.
                availableProducts = value.Where(x => AdditionalEditorData.GetProductGroup(x).type.IsProduct()).ToList();           
                if (ProcessAction != null)
                {
                    ProcessAction.AvailableProducts = value;
                }
            }
        }

        public override void CountResult()
        {
            base.CountResult();
        }

        /// <summary>
        /// Needs AllActionsInComponent to be set. The header part is emitted only when the inputs
        /// and prep work contain at least one item that is distinct by HashedID. The base-class
        /// ingredient lines follow only when neither transferAll nor ignoreIngredientsInDescription
        /// is set, and process action instructions are appended in every case.
        /// </summary>
        public override List<InstructionPart> GetInstructions()
        {
            var uniqueDescriptions = InputProducts.ToList().Union(InputPrepWork).ToList().DistinctBy(d => d.HashedID).ToList();
            List<InstructionPart> result = new List<InstructionPart>();
            var firstPart = new InstructionPart();
            // True when any other action, earlier or later in the list, outputs a container equal
            // to this input container; it selects the wording for a container already in use.
            var sameContainer = AllActionsInComponent.Any(d => d is ActionWithTarget && d != this && (d as ActionWithTarget).ResultContainer == this.InputContainer);
            if (transferAll)
            {
                // The transfer-all wording sets no XValues, only the colour and a full stop.
                firstPart.LocId = GetContainerTransferAllLocKey(InputContainer.ID);

                firstPart.XValuesColors = new TextColor[] { TextColor.Orange };
                firstPart.Suffixes = new string[] { "." };
                firstPart.SuffixesColors = new TextColor[1];
                firstPart.AddNewLine = true;
            }
            else
            {
                firstPart.LocId = GetContainerLocKey(InputContainer.ID, sameContainer);
                firstPart.XValues = new string[] { "container_" + InputContainer.ID };
                firstPart.XValuesColors = new TextColor[] { TextColor.Orange };
                // A colon introduces the ingredient lines that follow; a full stop ends the
                // sentence when those lines are left out.
                firstPart.Suffixes = (ignoreIngredientsInDescription ? new string[] { "." } : new string[] { ":" });
                firstPart.SuffixesColors = new TextColor[1];
                firstPart.AddNewLine = true;
            }
            
            if (uniqueDescriptions.Count > 0)
            {
                result.Add(firstPart);
                if (!(transferAll || ignoreIngredientsInDescription))
                {
                    result.AddRange(base.GetInstructions());
                }
            }
            result.AddRange(GetProcessActionInstructions());
            return result;
        }

        /// <summary>
        /// Only three container IDs have their own transfer-all key; every other ID gets the
        /// generic one.
        /// </summary>
        static string GetContainerTransferAllLocKey(int ID)
        {
            switch (ID)
            {
                case 102:
                    return "desc_transfer_11_everythingBowl";
                case 106:
                    return "desc_transfer_34_everythingOntoDeepPlate";
                case 108:
                    return "desc_transfer_35_everythingCasserole";
                default:
                    return "desc_Transfer_everything_to";

            }
        }

        /// <summary>
        /// Chooses a key per container ID, with a second key when isPrevious is set. ID 40 ignores
        /// isPrevious, IDs 100 and 104 share keys, and unknown IDs fall back to the key also used
        /// for ID 102 when not previous.
        /// </summary>
        static string GetContainerLocKey(int ID, bool isPrevious)
        {
            switch (ID)
            {
                case 0:
                    if (isPrevious)
                        return "desc_transfer_24_intoTPan";
                    else
                        return "desc_transfer_20_intoPan";
                case 1:
                    if (isPrevious)
                        return "desc_transfer_21_intoPot";
                    else
                        return "desc_transfer_25_intoTPot";
                case 11:
                    if (isPrevious)
                        return "desc_transfer_26_ontoBakingTray";
                    else
                        return "desc_transfer_28_ontoBakingTray";
                case 16:
                    if (isPrevious)
                        return "desc_transfer_the_PPan";
                    else
                        return "desc_transfer_a_PPan";
                case 32:
                    if (isPrevious)
                        return "desc_transfer_the_tart";
                    else
                        return "desc_transfer_a_tart";
                case 102:
                    if (isPrevious)
                        return "desc_transfer_22_intoTBowl";
                    else
                        return "desc_transfer_17_intoBowl";
                case 106:
                    if (isPrevious)
                        return "desc_transfer_38_everythingTheDeepPlate";
                    else
                        return "desc_transfer_33_ontoDeepPlate";
                case 108:
                    if (isPrevious)
                        return "desc_transfer_23_intoTCasserole";
                    else
                        return "desc_transfer_18_intoCasserole";
                case 100:
                case 104:
                    if (isPrevious)
                        return "desc_transfer_29_ontoPlate";
                    else
                        return "desc_transfer_27_ontoPlate";
                case 40:
                    return "DLC_CC_rcp_trsfr_into_knmchn";
                case 14:
                    if (isPrevious)
                        return "desc_transfer_the_FBasket";
                    else
                        return "desc_transfer_a_FBasket";
                case 13:
                    if (isPrevious)
                        return "desc_transfer_the_FProcessor";
                    else
                        return "desc_transfer_a_FProcessor";
                default:
                    return "desc_transfer_17_intoBowl";
            }
        }

        /// <summary>
        /// The loop's sum for liquids and spices is added to the base workload.
        /// </summary>
        public override float GetWorkLoad()
        {
            // Counts only inputs whose type is exactly Liquid or Spice. A liquid adds 60 when its
            // quantity is at most 40 and 50 above that, and a spice adds 30. Example: liquid 30
            // plus one spice gives 90 plus the base, which is the process action's load when one
            // is set.
            float result = 0f;
            for (int i = 0; i < InputProducts.Count; i++)
            {
                switch (InputProducts[i].type)
                {
                    case ProductType.Liquid:
                        result += (InputProducts[i].quantity <= 40f) ? 60f : 50f;
                        break;
                    case ProductType.Spice:
                        result += 30f;
                        break;
                }
            }
            return result + base.GetWorkLoad();
        }

        /// <summary>
        /// Sums over the result products and never calls the base, so a process action's time is
        /// left out and freeTime is always 0. Regular, Garnish, WithBones and CombinedProduct add 5
        /// each; a liquid adds 3 up to quantity 40, or 0.04 per unit above; a spice adds 0.8 per
        /// unit; other types add nothing. Then 8 is added. Example: two regular items and liquid
        /// 100 give 10 + 4 + 8 = 22.
        /// </summary>
        public override float GetWorkTime(out float freeTime)
        {
            freeTime = 0f;
            float workTime = 0f;
            for (int i = 0; i < ResultProducts.Count; i++)
            {
                switch (ResultProducts[i].type)
                {
                    case ProductType.Regular:
                    case ProductType.Garnish:
                    case ProductType.WithBones:
                    case ProductType.CombinedProduct:
                        workTime += 5f;
                        break;
                    case ProductType.Liquid:
                        if (ResultProducts[i].quantity <= 40f)
                            workTime += 3f;
                        else
                            workTime += 0.04f * ResultProducts[i].quantity;
                        break;
                    case ProductType.Spice:
                        workTime += 0.8f * ResultProducts[i].quantity;
                        break;
                }
            }

            return workTime + 8f;
        }

        /// <summary>
        /// If the input container ID is not among the asset's action targets, it is replaced by a
        /// fresh empty container with the first target's ID. The old contents are dropped, and an
        /// empty target list makes First throw.
        /// </summary>
        protected override void CheckForInconsistencies()
        {
            base.CheckForInconsistencies();
            if (!AdditionalEditorData.Asset.ActionTargets.Any(x => x.id == InputContainer.ID))
            {
                InputContainer = new SerializableContainer(AdditionalEditorData.Asset.ActionTargets.First().id);
            }
        }
    }

    /// <summary>
    /// Heating action whose result comes from a time-stepped simulation over heatingTime.
    /// </summary>
    public abstract class ThermalAction : Action
    {
        public int heatingTime;
        public GameLogicMode logicMode = GameLogicMode.Baking;
        public bool bothSides;
        public bool includeMelting;
        /// <summary>
        /// Goodness type passed to ReceiveHeating; it is frying unless a subclass overrides it.
        /// </summary>
        public virtual GoodnesType thermalType => GoodnesType.ThermalFrying;

        public override void CountResult()
        {
            ResultProducts = new List<ProductPartStats>();

            float thermalTimeAdded;
            ProductPartStats fluid;
            bool fluidExists = false;
            var productParts = new List<ProductPart>();
            var spicesAndFluidPart = new List<ProductPartStats>();
            // The mixed fluid of all inputs and prep work is built up front. It counts as present
            // only when its quantity is above zero.
            fluid = ProductPartStats.PrepareFluid(InputProducts.Union(InputPrepWork).ToList(), AdditionalEditorData.GetProductGroup(Constants.Me.fluidInfos.MixtureID).stats, out thermalTimeAdded, AdditionalEditorData.GameLogicMode);
            fluidExists = fluid.quantity > 0;

            if (fluidExists)
            {
                spicesAndFluidPart.Add(fluid);
            }

            // Heatable items are heated as cloned parts. Spices are kept separately only when
            // there is no fluid, and other items are not copied into the result on their own.
            foreach (var inputProduct in InputProducts)
            {
                var copy = inputProduct.Clone();
                if (inputProduct.type.IsHeatable())
                {
                    productParts.Add(new ProductPart { stats = copy });
                }
                else if (!fluidExists && inputProduct.type.Is(ProductType.Spice))
                {
                    spicesAndFluidPart.Add(copy);
                }
            }
            if (InputPrepWork != null)
                foreach (var inputProduct in InputPrepWork)
                {
                    var copy = inputProduct.Clone();
                    if (inputProduct.type.IsHeatable())
                    {
                        productParts.Add(new ProductPart { stats = copy });
                    }
                    else if (!fluidExists && inputProduct.type.Is(ProductType.Spice))
                    {
                        spicesAndFluidPart.Add(copy);
                    }
                }

            // Computed once before the loop and not recomputed after melted parts are removed.
            var productsByMass = Container.GetProductsByMass(productParts);
            // The fluid starts at its own temperature, or at the starting fluid temperature when
            // there is none. That includes fluid that only appears later through melting.
            float currentFluidTemperature = fluidExists ? fluid.temperature : Constants.Me.fluidInfos.StartingFluidsTemperature;
            float timeStep = .1f;//const, must always be bigger than 0f
            float heatingStrength = 1f;// const, may be changed for different containers in the future

            // Both sides doubles the duration. Example: heatingTime 3 with bothSides runs from 0
            // to 6 in 0.1 steps, about 60 iterations; heatingTime 0 runs none and leaves the
            // inputs unheated.
            int totalHeatingTime = bothSides ? heatingTime * 2 : heatingTime;
            for (float currentTime = 0f; currentTime < totalHeatingTime; currentTime += timeStep)
            {
                foreach (var productPart in productParts)
                {
                    // With bothSides, WithBones parts are skipped during the first half of the
                    // total time and heated only in the second half.
                    if (bothSides && productPart.stats.type.Is(ProductType.WithBones) && currentTime / totalHeatingTime < 0.5f)//level 1 only 'first half' of the step
                    {
                        continue;
                    }
                    productPart.stats.ReceiveHeating(timeStep, heatingStrength, thermalType, true);
                    // Each step raises the part's temperature by 0.1 at strength 1, on top of
                    // whatever ReceiveHeating does.
                    productPart.stats.temperature += heatingStrength * timeStep;
                    // Melting creates the fluid the first time it is needed, adding the
                    // zero-quantity fluid to the result list once. After that, each part's melted
                    // output is mixed into it.
                    if (includeMelting)
                    {
                        if (!fluidExists)
                        {
                            spicesAndFluidPart.Add(fluid);
                            fluidExists = true;
                        }
                        fluid.MixFluids(productPart.stats.Melt(timeStep, logicMode, productPart.stats.meltedProductID), out thermalTimeAdded, AdditionalEditorData.GameLogicMode);
                    }
                }
                // Parts melted down to zero quantity leave both the simulation and the result.
                productParts.RemoveAll((ProductPart part) => part.stats.quantity <= 0f);

                // Heat transfer through the liquid runs only while the fluid has quantity. Its
                // temperature rises by 1 every 10 steps and is clamped between the starting fluid
                // temperature and 100.
                if (fluidExists && fluid.quantity > 0)
                {
                    Container.HeatProducts(heatingStrength, currentFluidTemperature, timeStep, productParts, spicesAndFluidPart, productsByMass, productsByMass.Sum(d => d.Value), thermalTimeAdded);
                    currentFluidTemperature += 1 * timeStep;
                    currentFluidTemperature = Mathf.Clamp(currentFluidTemperature, Constants.Me.fluidInfos.StartingFluidsTemperature, 100);
                }
            }
            // The simulated temperature is written to the fluid only at the end.
            if (fluidExists)
            {
                fluid.temperature = currentFluidTemperature;
            }

            // Result order: the remaining heated parts, then the spices and fluid.
            foreach (var product in productParts)
            {
                ResultProducts.Add(product.stats);
            }
            foreach (var spice in spicesAndFluidPart)
            {
                ResultProducts.Add(spice);
            }
        }

        /// <summary>
        /// Fixed work load regardless of the inputs.
        /// </summary>
        public override float GetWorkLoad()
        {
            return 20;
        }

        /// <summary>
        /// Returns 0.5 + 8 plus the total heating time, except when heatingTime exceeds 15; then
        /// the total heating time becomes freeTime instead. The threshold checks the one-side time.
        /// Example: heatingTime 10 with bothSides returns 28.5 and freeTime 0; heatingTime 20
        /// returns 8.5 with freeTime 20.
        /// </summary>
        public override float GetWorkTime(out float freeTime)
        {
            float result = .5f;
            freeTime = 0;
            float totalHeatingTime = bothSides ? heatingTime * 2 : heatingTime;
            if (heatingTime > 15)
            {
                freeTime = totalHeatingTime;
                return result + 8f;
            }
            result += totalHeatingTime;
            return result + 8f;
        }

        protected override void CheckForInconsistencies()
        {
            base.CheckForInconsistencies();
        }
    }
}
