/*
 * Holds a single loose topping product, measured in grams, and scatters it as particles over a
 * pizza base inside a circular spawn area. AddLooseProduct sets the product, fills the tool up to
 * its capacity and recreates the particle spawner for that product. SpawnProductParticles limits
 * the particle count by both the area and the grams left, subtracts the spawned grams and empties
 * the tool once less than one gram remains. The spawn area size is clamped per pizza size, sets a
 * mass multiplier for the particle count, and is passed to the sight projector and the sensor
 * after each change.
 */
using System;
using System.Collections.Generic;
using Baking;
using DarkTonic.MasterAudio;
using UnityEngine;
using LanleTix;

public class PizzaToppingDecorationTool : MonoBehaviour
{
    /// <summary>
    /// Сколько продукта вмещает инструмент
    /// </summary>
    [SerializeField] private float toolMaximumGramsCapacity;
    [SerializeField] protected SightController sightController;
    [SerializeField] private AnimationCurve spawnerRadiusToParticleCount;
    [SerializeField] private PizzaToppingDecorationToolSensor pizzaToppingDecorationToolSensor;

    [SerializeField]
    private string spawnToppingSound;

    [SerializeField] protected GameObject particleToppingParent;

    public event Action<float> SpawnAreaSizeChanged;

    /// <summary>
    /// -1 means no product is loaded; ClearContent sets this value and AfterLoadApply checks for
    /// it.
    /// </summary>
    private int ProductID { get; set; } = -1;
    private float ProductGrams { get; set; }

    /// <summary>
    /// Текущий вес грамм в одном конфайнере, который зависит от текущего продукта
    /// </summary>
    private float CurrentGramsPerInstance { get; set; }

    /// <summary>
    /// Какой максимальный вес грамм в инструменте
    /// </summary>
    private float ToolMaximumGramsCapacity => toolMaximumGramsCapacity;

    /// <summary>
    /// Сколько грамм осталось до загрузки в инструмент
    /// </summary>
    public float ToolRemainingGramsCapacity => Mathf.Clamp(ToolMaximumGramsCapacity - ProductGrams, 0f, ToolMaximumGramsCapacity);

    private float ToolGramsCapacityRatio => ProductGrams / toolMaximumGramsCapacity;

    public bool IsFull => Mathf.Approximately(ProductGrams, ToolMaximumGramsCapacity);
    public bool IsEmpty => Mathf.Approximately(ProductGrams, 0);

    /// <summary>
    /// Свойство бемара Множитель грамм, при котором спавнится много инстансов
    /// </summary>
    private float ToppingsMassMultiplier { get; set; }

    /// <summary>
    /// Зона распыления выражается в метрах
    /// </summary>
    private float SpawnAreaSize { get; set; }

    // Ниже словарь конвертации
    private readonly Dictionary<Pizza.PizzaSize, float> pizzaSizeToSpawnAreaSizeMapCollection = new Dictionary<Pizza.PizzaSize, float>
    {
        {Pizza.PizzaSize.Small, 0.14f},
        {Pizza.PizzaSize.Medium, 0.22f},
        {Pizza.PizzaSize.Big, 0.29f},
    };

    private ParticleSystemCircleVolumeSpawner ParticlesCircleSpawner { get; set; }
    private Pizza.Configuration.PizzaConstantsConfiguration Constants => Game.Configurations.Pizza.Constants;
    private Pizza.Configuration.PizzaSlicedProductsConfiguration SlicedProducts => Game.Configurations.Pizza.SlicedProducts;
    public DecorationPhase AssignDecorationPhase => DecorationPhase.Topping;

    /// <summary>
    /// The curve maps the area size to a base count, which is scaled by the mass multiplier and
    /// floored; for example, a curve value of 20 with a multiplier of 0.5 gives 10.
    /// </summary>
    public int PredictedInstancesCount => Mathf.FloorToInt(spawnerRadiusToParticleCount.Evaluate(SpawnAreaSize) * ToppingsMassMultiplier);

    protected virtual void Awake()
    {
        // ToppingsMassMultiplier is not set here, so PredictedInstancesCount stays 0 until
        // SetSpawnAreaSize runs.
        SpawnAreaSize = Constants.DefaultSpawnAreaSize;
        sightController.Initialize();
        UpdateStateAfterSpawnAreaChanged();
    }

    public void UpdatePosition(Vector3 wantedPosition)
    {
        // Keeps the parent's current height and moves it only in the horizontal plane.
        wantedPosition.y = this.particleToppingParent.transform.position.y;
        this.particleToppingParent.transform.position = wantedPosition;
    }

    public void SetSightControllerColor(Color color) => sightController.SetProjectorColor(color);

    public void TriggerSightController(bool active)
    {
        if (active)
        {
            sightController.EnableSight();
        }
        else
        {
            sightController.DisableSight();
        }
    }


    public void ChangeSpawnAreaSize(Pizza.PizzaSize pizzaSize, float sizeDelta)
    {
        // The delta is added to the current size, and the result is clamped again against the
        // limit for the given pizza size.
        SetSpawnAreaSize(pizzaSize, SpawnAreaSize + sizeDelta);
    }

    public void ResetSpawnAreaSize()
    {
        SetSpawnAreaSize(Pizza.PizzaSize.Medium, Constants.DefaultSpawnAreaSize);
    }

    private void SetSpawnAreaSize(Pizza.PizzaSize pizzaSize, float newSize)
    {
        bool hasDefaultSpawnAreaSize = pizzaSizeToSpawnAreaSizeMapCollection.TryGetValue(pizzaSize, out float defaultSpawnAreaSize);

        // The upper bound is the mapped size for that pizza size, so the multiplier below is at
        // most 1; for example, Medium with a requested 0.30 clamps to 0.22 and gives 1.0, while
        // 0.11 gives 0.5 if the minimum allows it.
        SpawnAreaSize = Mathf.Clamp(newSize, Constants.MinSpawnAreaSize,
            hasDefaultSpawnAreaSize ? defaultSpawnAreaSize : Constants.MaxSpawnAreaSize);
        ToppingsMassMultiplier = SpawnAreaSize / defaultSpawnAreaSize;

        UpdateStateAfterSpawnAreaChanged();

        SpawnAreaSizeChanged?.Invoke(SpawnAreaSize);
    }


    public void AfterLoadApply(ToppingDecorationToolSave save)
    {
        if (save.LooseProductID != -1)
        {
            // Adds the saved grams to whatever the tool already holds, clamped to capacity.
            AddLooseProduct(save.LooseProductID, save.LooseProductGrams, 0);
        }
    }

    public float SpawnProductParticles(Pizza.PizzaBase pizzaBase)
    {
        if (ParticlesCircleSpawner == null)
        {
            return 0f;
        }

        pizzaToppingDecorationToolSensor.SetPizzaBase(pizzaBase);
        ParticlesCircleSpawner.SetSpawnMaskColliders(pizzaToppingDecorationToolSensor.CurrentToppingMaskColliders);

        // Gives how many whole instances the loaded grams can pay for; for example, 50 g at 12 g
        // each is 4.17, truncated to 4.
        int maxCountToSpawnBasedOnAmount = (int)Mathf.Clamp(ProductGrams / CurrentGramsPerInstance, 0f, float.MaxValue);
        int predictedCountToSpawnBasedOnRadius = PredictedInstancesCount;
        // Мы не можем заспавнить больше, чем досупно у нас для заспавна
        predictedCountToSpawnBasedOnRadius = Mathf.Clamp(predictedCountToSpawnBasedOnRadius, 0,
            maxCountToSpawnBasedOnAmount);

        int spawnedCount = ParticlesCircleSpawner.SpawnParticles(predictedCountToSpawnBasedOnRadius, SpawnAreaSize);
        // Влезут только конфайнеры, которые могли бы влезть. Если же в конфайнере больше структуры спавна таблетку (грамм),
        // То максимальное кол-во спавна этих частиц равно оставшийся массе в таблетке. 
        float spawnedGrams = Mathf.Clamp(spawnedCount * CurrentGramsPerInstance, 0f, ProductGrams);
        // Если у нас отсутствует бесконечный бемар, то отнимаем заспавненные грамамы продукта в инструменте
        if (!(SkillSystem.TryGetPerkStatic<Pizza.InfiniteBemarPizzaPerk>(out var infiniteBemarPizzaPerk) &&
              infiniteBemarPizzaPerk.IsUnlock))
        {
            ProductGrams -= spawnedGrams;
        }

        // The ratio is read after the subtraction, so the sound plays only if some product is
        // still in the tool.
        if (ToolGramsCapacityRatio > 0f && !string.IsNullOrEmpty(spawnToppingSound))
        {
            MasterAudio.PlaySound3DAtTransformAndForget(spawnToppingSound, this.transform);
        }

        // Less than one gram left counts as empty and resets the product ID, but the spawner
        // object is kept.
        if (ProductGrams < 1f)
        {
            ClearContent();
        }

        // The sensor is no longer referencing the pizza
        pizzaToppingDecorationToolSensor.SetPizzaBase(null);
        return spawnedGrams;
    }

    public virtual void AddLooseProduct(int looseProductID, float quantity, float duration = 0f)
    {
        Pizza.SlicedProductData slicedProductData;
        if (!SlicedProducts.TryFindSlicedProductData(looseProductID, out slicedProductData))
        {
            return;
        }

        ProductID = looseProductID;
        // Adding a different product replaces the ID and the grams per instance but keeps the
        // grams already held, clamped to capacity.
        ProductGrams = Mathf.Clamp(ProductGrams + quantity, 0f, ToolMaximumGramsCapacity);
        CurrentGramsPerInstance = slicedProductData.GramsWeight;

        // The spawner is recreated on every add, even for the same product, so the previous
        // spawner object is destroyed first.
        CreateToppingParticleSpawner();
    }

    private void ClearContent()
    {
        ProductID = -1;
        ProductGrams = 0f;
    }

    protected virtual void CreateToppingParticleSpawner()
    {
        if (this.ParticlesCircleSpawner != null)
        {
            Destroy(this.ParticlesCircleSpawner.gameObject);
        }

        Pizza.SlicedProductData slicedProductData;
        if (!SlicedProducts.TryFindSlicedProductData(ProductID, out slicedProductData))
        {
            return;
        }

        // Stays null if no particle object is created or it has no spawner component;
        // SpawnProductParticles then returns 0 without spawning anything.
        this.ParticlesCircleSpawner = LanleTix.Singleton<QualityManager>.Me
            .TryCreateParticles(slicedProductData.DecorationParticleType, this.particleToppingParent.transform)
            ?.GetComponent<ParticleSystemCircleVolumeSpawner>();
    }

    private void UpdateStateAfterSpawnAreaChanged()
    {
        // Вычисление радиуса scope окружности
        if (this.sightController != null)
        {
            this.sightController.SetProjectorSize(SpawnAreaSize);
        }

        if (this.pizzaToppingDecorationToolSensor != null)
        {
            this.pizzaToppingDecorationToolSensor.SpawnAreaSize = this.SpawnAreaSize;
        }
    }
}
