/*
 * Models one cake object that can sit in a baking form, bake, be decorated and be stacked with
 * other cakes. Its volume comes from a stack of layers: pushing or popping a layer, or a change in
 * a layer's volume, recomputes MillilitersVolume and BakingParameters. Height, portion and size
 * values are derived from that volume and from the form dimensions passed to Initialize, which
 * must run before any layer-based member is used. Cost, interaction points, ingredient lists and
 * hashtags recurse through the stacked cake, while phases, portion totals and physics settings
 * walk the whole stack list from the stacking component. ApplySave restores a save by
 * reinitializing, then reloading layers and component data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Baking.Cream;
using CS.GUI;
using UnityEngine;
using LanleTix;

namespace Baking
{
  /// <summary>
  /// Behaviour is split across the CakeComponent list; the typed component fields below are
  /// separate serialized references, and GetCakeComponent searches only the list.
  /// </summary>
  public class Cake : DummyMovable, IBakeable, IDecorable, IRangeMultiSelectable, IPhysicsObject, IDecorationTool, IIgnoreRaycast
  {
    /// <summary>Occurs when current decoration phase changed.</summary>
    public event Action<DecorationPhase> DecorationPhaseChanged;

    /// <summary>Occurs when bake points changed.</summary>
    public event Action BakePointsChanged;

    /// <summary>Occurs when volume in milliliters changed.</summary>
    public event Action MillilitersVolumeChanged;

    /// <summary>Occurs when slot in form changed.</summary>
    public event Action<bool> IsInFormChanged;

    [Header("Cake")]
    [SerializeField]
    private List<CakeComponent> cakeComponents = new List<CakeComponent>();

    [SerializeField]
    private CakeStackingComponent stackingComponent;

    [SerializeField]
    private CakePhysicsComponent physicsComponent;

    [SerializeField]
    private CakeDecorationComponent decorationComponent;

    [SerializeField]
    private CakeInputComponent inputComponent;

    /// <summary>
    /// Serialized default that Initialize overwrites with its portionCount argument; it is the
    /// portion count of a cake that fills its form to full height.
    /// </summary>
    [SerializeField]
    private float maxPortionCount;

    private int gatheredReactionPoints;
    private ContextObjectData contextObjectData = null;

    protected override bool ShowUIHover => true;

    /// <summary>Gets the cake score.</summary>
    /// <value>The cake score.</value>
    public float Score
    {
      get
      {
        // With a stacking component the score is the volume-weighted mean of each stack cake's own
        // score: volumes 300 and 100 with scores 80 and 40 give 80 * 0.75 + 40 * 0.25 = 70.
        // Without one, only this cake's score is used.
        if (StackingComponent != null)
        {
          var stackCakes = StackingComponent.GetWholeStackCakes();
          float score = 0f;
          float totalVolume = stackCakes.Sum(cake => cake.MillilitersVolume);

          for (int i = 0; i < stackCakes.Count; i++)
          {
            score += CakeHelpers.CalculateCakeScore(stackCakes[i]) * (stackCakes[i].MillilitersVolume / totalVolume);
          }

          return score;
        }

        return CakeHelpers.CalculateCakeScore(this);
      }
    }
    public float BakePoints { get; private set; }
    public float TemperaturePenetration { get; private set; }
    public float MillilitersVolume { get; private set; }
    public float FormDerivedPrefferedTime { get; private set; }
    public bool AddingDecorationIsBlocked { get; set; }
    public float FormDerrivedMaxHeight { get; private set; }
    public float BaseAreaCentimetersWidth { get; private set; }
    public string FormDerivedTag { get; private set; }
    public float BaseAreaCentimetersDepth { get; private set; }

    /// <summary>Gets the base area square centimeters.</summary>
    /// <value>The base area square centimeters.</value>
    public float BaseAreaSquareCentimeters => BaseAreaCentimetersWidth * BaseAreaCentimetersDepth;

    /// <summary>Gets the interaction enabled.</summary>
    /// <value>The interaction enabled.</value>
    public bool InteractionEnabled { get; private set; } = true;

    /// <summary>Gets height in centimeters.</summary>
    /// <value>Centimeters height.</value>
    public float CentimetersHeight { get => MillilitersVolume / BaseAreaSquareCentimeters; }
    /// <summary>
    /// Same test as IsBaked; BakingParameters is first computed when Initialize pushes the first
    /// layer.
    /// </summary>
    public bool MinBakePointsReached { get { return BakePoints >= BakingParameters.MinimumBakePoints; } }
    /// <summary>
    /// Being in a form means only that a slot is set; SetIsInForm(null) clears it.
    /// </summary>
    public bool IsInForm { get { return Slot != null; } }
    public BakingFormDoughSlot Slot { get; private set; }


    public float MaxPortionCount => maxPortionCount;

    /// <summary>Gets the current portion count.</summary>
    /// <value>The current portion count.</value>
    public float CurrentPortionCount
    {
      get
      {
        const float roundingCarry = 100f;
        const float portionStep = 0.25f;
        // Height over the form's maximum scales the full-form portion count. Height is volume in
        // millilitres (cubic centimetres) over the base area, so 600 ml on a 20 by 15 base is 2
        // cm; with max height 4 and 8 portions that gives 8 * 0.5 = 4.
        var value = maxPortionCount * (CentimetersHeight / FormDerrivedMaxHeight);
        // Rounding to two decimals first keeps float noise from dropping a value just under a step
        // a whole quarter lower: 5.2499 becomes 5.25.
        var roundedValue = Mathf.RoundToInt(value * roundingCarry) / roundingCarry;

        // Floors to a multiple of a quarter portion: 5.34 leaves remainder 0.09 and yields 5.25.
        return roundedValue - roundedValue % portionStep;
      }
    }

    /// <summary>Gets the current rounded portion count.</summary>
    /// <value>The current rounded portion count.</value>
    public float CurrentRoundedPortionCount
    {
      get
      {
        // Below the configured threshold the quarter-step count is kept; at or above it the count
        // is rounded to the nearest whole portion, so 3.75 becomes 4.
        if (CurrentPortionCount < Game.Configurations.Baking.Common.CheckoutAttributes.CakeFunctionScoreTreshold)
        {
          return CurrentPortionCount;
        }

        return Mathf.RoundToInt(CurrentPortionCount);
      }
    }

    /// <summary>Gets the whole stack current portion count.</summary>
    /// <value>The whole stack current portion count.</value>
    public float WholeStackCurrentPortionCount
    {
      get
      {
        var portionCount = 0f;
        // Sums each stack cake's quarter-step count without further rounding.
        stackingComponent.GetWholeStackCakes().ForEach(x => portionCount += x.CurrentPortionCount);
        return portionCount;
      }
    }

    /// <summary>Gets the whole stack current rounded portion count.</summary>
    /// <value>The whole stack current rounded portion count.</value>
    public float WholeStackCurrentRoundedPortionCount
    {
      get
      {
        var portionCount = 0f;
        // Rounding is applied per cake before summing, so the total can differ from rounding
        // WholeStackCurrentPortionCount.
        stackingComponent.GetWholeStackCakes().ForEach(x => portionCount += x.CurrentRoundedPortionCount);
        return portionCount;
      }
    }
    public CakeStackingComponent StackingComponent => stackingComponent;
    public CakePhysicsComponent PhysicsComponent => physicsComponent;
    public CakeDecorationComponent DecorationComponent => decorationComponent;
    public CakeInputComponent InputComponent => inputComponent;
    public ICakeLayers Layers { get; private set; }
    public BakingParameters BakingParameters { get; private set; }
    public CakeBakeState BakeState => CakeHelpers.EvaluateBakeState(this);
    public DecorationPhase DecorationPhase => GetDecorationPhases();
    public List<CakeComponent> CakeComponents => cakeComponents;
    /// <summary>
    /// A FillingProductID of -1 marks no filling; any other value, including an unknown ID, counts
    /// as filling.
    /// </summary>
    public bool IsFilling => !(FillingProductID == -1);
    public int FillingProductID { get; set; } = -1;
    public float FillingValue
    {
      get
      {
        return fillingValueCap;
      }
      set
      {
        fillingValueCap = value;
      }
    }
    /// <summary>
    /// Backing store for FillingValue, restored from the save's FillingValueCap; the accessors pass
    /// values through unchanged.
    /// </summary>
    private float fillingValueCap;
    /// <summary>Gets the assign decoration phase.</summary>
    /// <value>The assign decoration phase.</value>
    public DecorationPhase AssignDecorationPhase => DecorationPhase.Stacking;
    public override bool CanDump => true;

    /// <summary>Gets a value indicating whether this instance is normal cake.</summary>
    /// <value><c>true</c> if this instance is normal cake; otherwise, <c>false</c>.</value>
    public bool IsNormalCake { get { return CurrentPortionCount >= Game.Configurations.Baking.Common.CheckoutAttributes.PortionCakeTypeThreshold; } }

    #region Scoring

    /// <summary>Helper method for getting product price based on its quantity.</summary>
    /// <param name="id">id of the product.</param>
    /// <param name="quantity">quantity of the product.</param>
    /// <returns></returns>
    protected float GetProductPartialPrice(float id, float quantity)
    {
      // Looks up the product by ID and returns 0 if none matches. For types where IsProduct holds,
      // quantity is a fraction of the product's stats quantity and is scaled up first, so the
      // ratio equals the passed value; otherwise it is an absolute amount. With stats quantity 500
      // and full price 10, a product with quantity 0.5, or another type with quantity 250, both
      // cost 0.5 * 10 = 5.
      var product = Game.Configurations.Common.Products.AllProducts.FirstOrDefault(elem => elem.id == id);

      if (product != null)
      {
        if (product.type.IsProduct())
        {
          quantity *= product.stats.quantity;
        }

        var priceRatio = quantity / product.stats.quantity;
        var fullPrice = Game.Configurations.Common.Prices.GetPrice(product.id, AssetBundleType.PRODUCTS);

        var partialPrice = priceRatio * fullPrice;

        return partialPrice;
      }

      return 0f;
    }

    public bool CheckIfMatchesRecipe()
    {
      return Game.Configurations.Baking.Recipes.CakeMatchesRecipe(this);
    }

    protected float CalculateIngredientsCost()
    {
      float result = 0f;

      // Only dough layers add cost: each ingredient's millilitres are turned into a quantity
      // percentage and priced by BakingProductStats, not by GetProductPartialPrice above.
      foreach (var layer in Layers.Layers)
      {
        if (layer is CakeDoughLayer doughLayer)
        {
          foreach (KeyValuePair<int, float> keyValuePair in doughLayer.IngredientsMillilitersVolumes)
          {
            result += BakingProductStats.GetProductPartialPrice(keyValuePair.Key, BakingProductStats.GetProductQuantityPercentageFromVolume(keyValuePair.Key, keyValuePair.Value));
          }
        }
      }

      return result;
    }

    protected float CalculateDecorationCost()
    {
      if (DecorationComponent != null)
      {
        return DecorationComponent.GetCost();
      }

      return 0f;
    }

    public float GetCost()
    {
      // Total is this cake's ingredients plus decorations, plus the stacked cake's full GetCost,
      // so the call recurses through the chain of stacked cakes.
      float result = CalculateIngredientsCost();

      result += CalculateDecorationCost();

      if (StackingComponent.StackedCake != null)
      {
        result += StackingComponent.StackedCake.GetCost();
      }

      return result;
    }

    /// <summary>Gets the top hashtags.</summary>
    /// <returns></returns>
    public Dictionary<string, float> GetTopHashtags()
    {
      return BakingHashtag.CalculateTopHashtags(GetAllHashtags());
    }

    /// <summary>Gets the cake interaction points.</summary>
    /// <returns></returns>
    public float GetInteractionPoints()
    {
      // Only decorations add points, not layers; the stacked cake's points are added recursively,
      // so the result covers every cake reached through StackedCake.
      float result = 0;

      if (DecorationComponent != null)
      {
        result += DecorationComponent.CalculateInteractionPoints();
      }

      if (StackingComponent.StackedCake != null)
      {
        result += StackingComponent.StackedCake.GetInteractionPoints();
      }

      return result;
    }

    /// <summary>Gets all cake coverings names.</summary>
    /// <returns></returns>
    public List<string> GetAllCakeCoveringsNames()
    {
      List<string> result = new List<string>();

      if (DecorationComponent != null)
      {
        result.AddRange(DecorationComponent.GetCoveringsNames());
      }

      if (StackingComponent != null)
      {
        if (StackingComponent.StackedCake != null)
        {
          result.AddRange(StackingComponent.StackedCake.GetAllCakeCoveringsNames());
        }
      }

      return result;
    }

    /// <summary>Gets all ingredients ids of cake.</summary>
    /// <returns></returns>
    public List<int> GetAllCakeIngredientsIDs(bool includeStack = true, bool includeDecorations = true)
    {
      // IDs are not deduplicated: an ingredient found in two layers, or in a layer and a topping,
      // appears twice.
      List<int> result = new List<int>();

      foreach (var layer in Layers.Layers)
      {
        if (layer is CakeDoughLayer doughLayer)
        {
          result.AddRange(doughLayer.IngredientsMillilitersVolumes.Keys);
        }
      }

      if (includeDecorations)
      {
        if (DecorationComponent != null)
        {
          if (DecorationComponent.HasAnyTopping)
          {
            foreach (var topping in DecorationComponent.Topping.ToppingTypes)
            {
              result.Add(topping.ID);
            }
          }

          // Only decorations implementing IProductDecorationItem contribute an ID; other attached
          // items are skipped.
          foreach (var decoration in DecorationComponent.Decorations.AttachedItemsCollection)
          {
            if (decoration is IProductDecorationItem productDecorationItem)
            {
              result.Add(productDecorationItem.ID);
            }
          }
        }
      }

      if (includeStack)
      {
        // The stacked cake is queried with default arguments, so its stack and decorations are
        // included regardless of the flags passed here.
        if (StackingComponent.StackedCake != null)
        {
          result.AddRange(StackingComponent.StackedCake.GetAllCakeIngredientsIDs());
        }
      }

      return result;
    }

    /// <summary>Gets all cake dough ids of cake..</summary>
    /// <returns></returns>
    public List<int> GetCakeDoughLayersIDs()
    {
      List<int> result = new List<int>();

      foreach (var layer in Layers.Layers)
      {
        if (layer is CakeDoughLayer doughLayer)
        {
          // Each dough layer is mapped to a known dough ID from its ingredient volumes; the list
          // keeps first-seen order without duplicates.
          var doughID = Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(doughLayer.IngredientsMillilitersVolumes);

          if (!result.Contains(doughID))
          {
            result.Add(doughID);
          }
        }
      }

      return result;
    }

    /// <summary>Gets the all hashtags.</summary>
    /// <returns></returns>
    public Dictionary<string, float> GetAllHashtags()
    {
      Dictionary<string, float> hashtags = new Dictionary<string, float>();
      // The empty dictionary is replaced by the decoration result, which then collects the
      // filling, layer and stack hashtags.
      hashtags = DecorationComponent.DecorationHashtags(id);
      GetFillingHashtags(ref hashtags);

      foreach (var layer in Layers.Layers)
      {
        hashtags.Add(layer.GetHashtags());
      }
      // Folds in the stacked cake's full hashtag set recursively; with no stacked cake the
      // argument is null.
      hashtags.Add(StackingComponent.StackedCake?.GetAllHashtags());

      return hashtags;
    }

    private void GetFillingHashtags(ref Dictionary<string, float> output)
    {
      // The stats lookup runs even without a filling, but its result is used only when a filling
      // is set and stats are found. Values for keys already present are added, so a filling tag
      // shared with a decoration tag is summed.
      var bakingProductStats = BakingProductStats.GetBakingProductStats(FillingProductID, FillingValue);
      if (IsFilling && bakingProductStats != null)
      {
        foreach (var stat in DoughStats.CalculateHashtags(bakingProductStats))
        {
          if (output.ContainsKey(stat.Key))
          {
            output[stat.Key] += stat.Value;
          }
          else
          {
            output.Add(stat.Key, stat.Value);
          }
        }
      }
    }

    /// <summary>Gets the cake complexity.</summary>
    /// <returns></returns>
    public string GetCakeComplexity()
    {
      // Complexity depends only on interaction points, which include those of the stacked cakes.
      return Game.Configurations.Baking.HashtagsConfiguration.GetCakeComplexity(GetInteractionPoints());
    }

    /// <summary>Gets the cake binary hashtags.</summary>
    /// <returns></returns>
    public List<string> GetBinaryHashtags()
    {
      return Game.Configurations.Baking.HashtagsConfiguration.GetCakeBinaryHashtags(this);
    }

    public List<string> GetCakeFormHashtags()
    {
      List<string> result = new List<string>();

      // Own form hashtag
      if (!string.IsNullOrEmpty(FormDerivedTag))
      {
        result.Add(FormDerivedTag);
      }

      // Stack form hashtags
      if (StackingComponent != null)
      {
        if (StackingComponent.StackedCake != null)
        {
          result.AddRange(StackingComponent.StackedCake.GetCakeFormHashtags());
        }
      }

      // Distinct removes repeats when several cakes in the stack come from forms with the same
      // tag.
      return result.Distinct().ToList();
    }

    /// <summary>Gets the whole cake hashtags.</summary>
    /// <returns></returns>
    public List<BakingHashtag> GetAllBakingHashtags(bool includeBinary = true)
    {
      // Weighted hashtags keep their accumulated value; binary hashtags are appended with weight
      // 1, and a name may appear in both.
      List<BakingHashtag> result = GetAllHashtags().Select(x => new BakingHashtag(x.Key, x.Value)).ToList();

      if (includeBinary)
      {
        result.AddRange(GetBinaryHashtags().Select(x => new BakingHashtag(x.ToString(), 1f)));
      }

      return result;
    }
    #endregion

    /// <summary>Initializes the specified width.</summary>
    /// <param name="width">The width.</param>
    /// <param name="depth">The depth.</param>
    /// <param name="formMaxH">The form maximum h.</param>
    /// <param name="formPrefferedTime">The form preffered time.</param>
    /// <param name="formTag">The form tag.</param>
    /// <param name="portionCount">The portion count.</param>
    public void Initialize(float width, float depth, float formMaxH, float formPrefferedTime, string formTag, float portionCount = 1f)
    {
      BaseAreaCentimetersWidth = width;
      BaseAreaCentimetersDepth = depth;
      FormDerrivedMaxHeight = formMaxH;
      FormDerivedPrefferedTime = formPrefferedTime;
      FormDerivedTag = formTag;
      maxPortionCount = portionCount;

      // Layers are replaced and the handlers attached before the first dough layer is pushed, so
      // that push triggers the first volume and BakingParameters calculation.
      this.Layers = new CakeLayers(false);
      Layers.LayerPushed += HandleOnLayerPushed;
      Layers.LayerPopped += HandleOnLayerPopped;
      Layers.PushLayer(new CakeDoughLayer());

      // Owners are set on all components before any Initialize runs, so every component has its
      // owner by the time any of them initializes.
      CakeComponents.ForEach(cakeComponent =>
      {
        cakeComponent.SetOwnerCake(this);
      });

      CakeComponents.ForEach(cakeComponent =>
      {
        cakeComponent.Initialize(this);
      });
    }

    /// <summary>
    /// Coroutine that re-enables clicking after a delay in real time, unaffected by Time.timeScale.
    /// </summary>
    private IEnumerator enableClick(float time)
    {
      yield return new WaitForSecondsRealtime(time);
      CanBeClicked = true;
    }

    /// <summary>Applies the save.</summary>
    /// <param name="cakeSave">The cake save.</param>
    public void ApplySave(CakeSave cakeSave)
    {
      // Bake and filling values are set before Initialize, which leaves them alone; form
      // dimensions and portion count reach the cake through Initialize.
      BakePoints = cakeSave.bakePoints;
      TemperaturePenetration = cakeSave.temperaturePenetration;
      FillingProductID = cakeSave.FillingProductID;
      FillingValue = cakeSave.FillingValueCap;
      Initialize(cakeSave.formDerrivedWidth, cakeSave.formDerrivedDepth, cakeSave.formDerrivedMaxHeight, cakeSave.formDerivedPrefferedTime, cakeSave.Tag, cakeSave.MaxPortionCount);

      if (cakeSave.interactionEnabled == false)
      {
        DeactivateAnyInteraction();
      }
      else
      {
        ActivateInteraction();
      }

      // Initialize leaves one fresh dough layer at the bottom, filled from the first layer save;
      // First throws if the save holds no layers. The remaining layers are created by type and
      // pushed in order, and each push subscribes to that layer's volume changes.
      Layers.BottomLayer.Load(cakeSave.layersSaves.First());

      for (int i = 1; i < cakeSave.layersSaves.Count; i++)
      {
        var layer = cakeSave.layersSaves[i].CreateLayerInstance();
        layer.Load(cakeSave.layersSaves[i]);
        Layers.PushLayer(layer);
      }

      // call manually because of subscription after state changes on serialization
      UpdateStateAfterInternalChange();

      // Components get AfterInitialized only after all layers are loaded and the state is
      // refreshed; their own saved data is applied last.
      CakeComponents.ForEach(cakeComponent =>
      {
        cakeComponent.AfterInitialized(this);
      });

      cakeSave.componentsSaves.ForEach(componentSave => componentSave.ApplySaveData(this));
    }

    public void ApplyBinarySave(CakeSave.CakeBinarySave cakeBinarySave)
    {
      // A null save or null entries are skipped; unlike ApplySave this restores only component
      // data, not layers or form values.
      if (cakeBinarySave != null)
      {
        foreach (var componentSave in cakeBinarySave.cakeComponentBinarySaves)
        {
          if (componentSave != null)
          {
            componentSave.ApplySaveData(this);
          }
        }
      }
    }

    public void Deinitialize()
    {
      // Mirrors Initialize and the push handler by removing the layer subscriptions so layers stop
      // calling back into this cake; also runs from OnDestroy.
      if (Layers != null)
      {
        Layers.LayerPushed -= HandleOnLayerPushed;
        Layers.LayerPopped -= HandleOnLayerPopped;

        foreach (var layer in Layers.Layers)
        {
          layer.VolumeChanged -= UpdateStateAfterInternalChange;
        }
      }

      CakeComponents.ForEach(cakeComponent => cakeComponent.Deinitialize());
    }

    public override MovableSave SaveMovable()
    {
      return new CakeSave().Set(this);
    }

    private DecorationPhase GetDecorationPhases()
    {
      DecorationPhase result = DecorationPhase.None;

      // Filling and frosting are checked across the whole stack; stacking, topping, whipped cream
      // and additional objects are checked on the top cake. A two-cake stack whose top has a
      // topping yields Topping | Stacking, and a single filled cake yields only Filling.
      var topChild = StackingComponent.StackTopCake;

      if (StackingComponent.GetWholeStackCakes().Any(value => value.IsFilling))
      {
        result |= DecorationPhase.Filling;
      }

      if (StackingComponent.GetWholeStackCakes().Any(value => value.DecorationComponent.HasAnyFrosting))
      {
        result |= DecorationPhase.Frosting;
      }

      if (topChild.StackingComponent.StackedCake != null)
      {
        result |= DecorationPhase.Stacking;
      }

      if (topChild.DecorationComponent.HasAnyTopping)
      {
        result |= DecorationPhase.Topping;

        // Decoration on top of a stack of more than one cake also sets Stacking, even when the top
        // cake has no StackedCake of its own.
        if (topChild.StackingComponent.GetStackSize() > 1)
        {
          result |= DecorationPhase.Stacking;
        }
      }

      if (topChild.DecorationComponent.HasWhippedCream)
      {
        result |= DecorationPhase.WhippedCream;

        if (topChild.StackingComponent.GetStackSize() > 1)
        {
          result |= DecorationPhase.Stacking;
        }
      }

      if (topChild.DecorationComponent.HasAdditionalObjects)
      {
        result |= DecorationPhase.AdditionalObjects;

        if (topChild.StackingComponent.GetStackSize() > 1)
        {
          result |= DecorationPhase.Stacking;
        }
      }

      return result;
    }

    /// <summary>Sets the use gravity.</summary>
    /// <param name="useGravity">if set to <c>true</c> [use gravity].</param>
    public void SetUseGravity(bool useGravity)
    {
      // Physics settings are applied to every cake in the stack, not only this one.
      foreach (var cake in StackingComponent.GetWholeStackCakes())
      {
        cake.PhysicsComponent.SetUseGravity(useGravity);
      }
    }

    /// <summary>Sets the is kinematic.</summary>
    /// <param name="isKinematic">if set to <c>true</c> [is kinematic].</param>
    public void SetIsKinematic(bool isKinematic)
    {
      foreach (var cake in StackingComponent.GetWholeStackCakes())
      {
        cake.PhysicsComponent.SetIsKinematic(isKinematic);
      }
    }

    /// <summary>Sets the detect collisions.</summary>
    /// <param name="detectCollisions">if set to <c>true</c> [detect collisions].</param>
    public void SetDetectCollisions(bool detectCollisions)
    {
      foreach (var cake in StackingComponent.GetWholeStackCakes())
      {
        cake.PhysicsComponent.SetDetectCollisions(detectCollisions);
      }
    }

    public T GetCakeComponent<T>() where T : CakeComponent
    {
      // Returns the first component of type T or a subclass, in list order, or null if none
      // matches.
      foreach (var cakeComponent in CakeComponents)
      {
        if (cakeComponent is T component)
        {
          return component;
        }
      }

      return null;
    }

    public override void OnLeftClick()
    {
      if (InputComponent.OnLeftClick() && Player.Me.ActiveMovable != null && Player.Me.ActiveMovable is BakingCakeTray tray)
      {
      }
    }

    public override void OnHover(bool over, bool beforeClick, bool lookForRange = true)
    {
      Game.Services.GetService<BakingService>()?.CakeEvents?.NotifyCakeHovered(this);
      // The service is notified on every hover call. Without an input component, or while attached
      // to something in hand, hover is forced off; otherwise the input component handles it first
      // and the base hover runs only when it returns false.
      if (InputComponent == null || IsAttachedToMovableInHand)
      {
        base.OnHover(false, false, false);
      }
      else
      {
        if (!InputComponent.OnHover(over, beforeClick, lookForRange))
        {
          base.OnHover(over, beforeClick, true);
        }
      }
    }

    public void ModifyBakePoints(float temperature, float deltaTime)
    {
      // BakePoints grow with temperature times scaled time. TemperaturePenetration uses the same
      // product per hour times the vulnerability: temperature 180 over deltaTime 2 with
      // vulnerability 0.5 adds 180 * 2 / 3600 * 0.5 = 0.05.
      BakePoints += temperature * deltaTime * Game.KitchenServices.Stands.simTickTimeMod;
      TemperaturePenetration += temperature * deltaTime / 3600 * BakingParameters.TemperatureVulnerability;
      BakePointsChanged?.Invoke();
    }

    #region API

    public void DeactivateAnyInteraction()
    {
      // Physics calls are skipped when no physics component is assigned, but the flag still
      // changes.
      InteractionEnabled = false;
      PhysicsComponent?.DeactivatePhysics();
    }

    public void ActivateInteraction()
    {
      InteractionEnabled = true;
      PhysicsComponent?.ActivatePhysics();
    }

    public override SpawnPoint OnPick(SpawnPoint where)
    {
      if (IsInForm)
      {
        // Picking a cake out of a form first releases it from its slot.
        Slot.PickCurrentCake();
      }

      return base.OnPick(where);
    }

    public void SetIsInForm(BakingFormDoughSlot newSlot)
    {
      Slot = newSlot;
      // Attachment follows the slot: the cake is attached to the slot's form when that form is an
      // IMovable, and detached when it is not or the slot is null.
      AttachedMovable = newSlot?.OwnerContainerBakingForm as IMovable;
      IsInFormChanged?.Invoke(IsInForm);
    }

    public bool CanRangeMultiSelectStateWise(IMovable otherMovable = null)
    {
      // Range multi-select depends only on whether the player has an active container.
      return (Player.Me.ActiveContainer != null);
    }

    public bool CanRangeMultiSelectTypeWise(IMovable otherMovable = null)
    {
      return true;
    }

    public bool IsBaked()
    {
      return BakePoints >= BakingParameters.MinimumBakePoints;
    }

    #endregion

    public override void OnMoveEnd(SpawnPoint to, Vector3 offset)
    {
      base.OnMoveEnd(to, offset);

      bool inHand = to.InHand;
      // Kinematic mode depends on the destination: the in-hand setting when moved to the hand, the
      // table setting otherwise.
      PhysicsController.MoveRigidbody.IsKinematicExtended(inHand ? PhysicsController.kinematicInHand : PhysicsController.kinematicOnTable);
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();
      // Base cleanup runs first, then the layer unsubscriptions and component teardown.
      Deinitialize();
    }

    protected override void TryDisplayHint()
    {
      base.TryDisplayHint();
      if (IsHovered)
      {
        var activeMovable = Player.Me.ActiveMovable;

        // Hints show only while hovered and holding a movable; the filling tool and the pastry
        // syringe each show their own hint.
        if (activeMovable.IsNull())
        {
          return;
        }

        if (activeMovable is FillingDecorationTool)
        {
          Game.Input.LeftClick.ShowUIHint("tut_fill_filling");
        }

        if (activeMovable is PastrySyringeTool)
        {
          Game.Input.LeftClick.ShowUIHint("tut_cream");
        }
      }
    }

    private void HandleOnLayerPushed(CakeLayer cakeLayer)
    {
      // Subscribing here keeps volume and parameters current whenever a pushed layer's volume
      // changes, not only when it is pushed.
      cakeLayer.VolumeChanged += UpdateStateAfterInternalChange;
      UpdateStateAfterInternalChange();
    }

    private void HandleOnLayerPopped(CakeLayer cakeLayer)
    {
      cakeLayer.VolumeChanged -= UpdateStateAfterInternalChange;
      UpdateStateAfterInternalChange();
    }

    private void UpdateStateAfterInternalChange()
    {
      // Volume is refreshed before the parameters are computed from this cake.
      RecalculateVolume();

      this.BakingParameters = CakeHelpers.CalculateCakeBakingParameters(this);
    }

    private void RecalculateVolume()
    {
      float previousVolume = MillilitersVolume;
      MillilitersVolume = 0f;
      // Volume is the sum over every layer; MillilitersVolumeChanged fires only when the total
      // differs exactly from the previous value.
      foreach (var layer in Layers.FindLayersTopDown<CakeLayer>())
      {
        MillilitersVolume += layer.MillilitersVolume;
      }

      if (MillilitersVolume != previousVolume)
      {
        MillilitersVolumeChanged?.Invoke();
      }
    }

    public float CalculateFillingValue(BakingFormDoughSlot bakingFormDoughSlot)
    {
      // Scales the slot's full volume by how full the form is in height, then by a configured
      // multiplier: FormMaxVolume 2000, height 3 of 6 cm and multiplier 1 give 1000.
      return bakingFormDoughSlot.FormMaxVolume * (CentimetersHeight / bakingFormDoughSlot.FormMaximumHeightCentimeters) * Game.Configurations.Baking.Common.FillingValueMultipler;
    }

    protected override void sendInfoToHoverWindow()
    {
      GUIKitchen.Me.hoverWindow.Show(this);
    }

    /// <summary>
    /// The editor context-menu helpers from here on log state to the console and do not change the
    /// cake.
    /// </summary>
    [ContextMenu("Test temperature")]
    private void TestTemperature()
    {
      Debug.Log(BakingParameters.PreferredCelsiusTemperature);
    }

    [ContextMenu("Test time")]
    private void TestTime()
    {
      Debug.Log(BakingParameters.PreferredSecondsTime);
    }

    [ContextMenu("Test score")]
    private void TestCake()
    {
      Debug.Log(BakePoints);
      Debug.Log(Score);
    }

    [ContextMenu("Top Hashtags")]
    private void PrintTopHashes()
    {
      var hashtags = GetTopHashtags();
      string message = "Top Hashtags\n";

      foreach (var keyValuePair in hashtags)
      {
        message += $"Name: {keyValuePair.Key} | Value: {keyValuePair.Value} | Category: {Game.Configurations.Baking.HashtagsConfiguration.GetHashtagCategory(keyValuePair.Key)}\n";
      }

      Debug.Log(message);
    }

    [ContextMenu("All Hashtags")]
    private void PrintAllHashes()
    {
      var hashtags = GetAllHashtags();
      // Each value is divided by this sum, so the printed share is a fraction between 0 and 1 for
      // non-negative values.
      float sum = hashtags.Values.Sum();

      string message = "Hashtags+\n";

      foreach (var keyValuePair in hashtags.OrderByDescending(hash => hash.Value))
      {
        message += $"Name: {keyValuePair.Key} | Value: {keyValuePair.Value}| Percentage: {keyValuePair.Value / sum} | Category: {Game.Configurations.Baking.HashtagsConfiguration.GetHashtagCategory(keyValuePair.Key)}\n";
      }

      Debug.Log(message);
    }

    [ContextMenu("Binary Hashtags")]
    private void PrintBinaryHashtags()
    {
      var hashtags = GetBinaryHashtags();

      foreach (var value in hashtags)
      {
        Debug.LogFormat("Name: {0} | Category: {1}", value, Game.Configurations.Baking.HashtagsConfiguration.GetHashtagCategory(value));
      }
    }

    [ContextMenu("Cake cost")]
    private void PrintCost()
    {
      Debug.Log("Cake cost: " + GetCost());
    }

    [ContextMenu("Cake interaction points")]
    private void PrintInteractionPoints()
    {
      Debug.Log("Cake interaction points: " + GetInteractionPoints());
    }

    [ContextMenu("Ingredients by layer")]
    private void PrintLayersIngredients()
    {
      var stringBuilder = new StringBuilder();

      for (int i = 0; i < Layers.Layers.Count; i++)
      {
        var layer = Layers.Layers[i];

        // The builder is cleared for each layer, so each layer is logged as its own message.
        stringBuilder.Clear();

        var currentLayer = "Layer " + i + ":";

        stringBuilder.AppendLine(currentLayer);

        if (layer is CakeDoughLayer doughLayer)
        {
          var doughID = Game.Configurations.Baking.DoughDefinitions.EvaluateDoughWithKnownRecipes(doughLayer.IngredientsMillilitersVolumes);

          stringBuilder.AppendLine("Dough id: " + doughID);
          stringBuilder.AppendLine("Dough name: " + Game.Configurations.Baking.DoughDefinitions.FindDoughDefinition(doughID).DoughName);

          float totalML = doughLayer.IngredientsMillilitersVolumes.Sum(pair => pair.Value);

          foreach (KeyValuePair<int, float> ingredientsMillilitersVolumes in doughLayer.IngredientsMillilitersVolumes)
          {
            stringBuilder.AppendLine(Localization.Get("product_" + ingredientsMillilitersVolumes.Key) + ": " + ingredientsMillilitersVolumes.Value + " | " + ingredientsMillilitersVolumes.Value / totalML + "%");
          }
        }

        Debug.Log(stringBuilder);
      }
    }

    public bool CanMakeExceptionForIgnoreRaycast()
    {
      // The exception applies when the cake is unattached, or attached to something other than the
      // player's active container.
      return this.AttachedMovable == null || !this.AttachedMovable.Equals(Player.Me.ActiveContainer);
    }
  }
}
