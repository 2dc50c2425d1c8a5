/*
 * Fryer work stand with two modes. When filled, Heat is the switch value; when unfilled, it is
 * that value divided by bakeDivider, so a switch value of 5 and a divider of 10 give 0.5. The
 * switch events drive Set, which records IsOn, raises OnHeat and updates the emission and
 * indicator light. The fill and drain coroutines slide the Oil object between two transforms and
 * flip IsFilled when done. A trigger counts product parts inside, oil wears only while the fryer
 * is filled, on and not empty, and state is restored onto the heater with the same frierHeaterID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Newtonsoft.Json.Converters;
using UnityEngine;

public class FrierHeater : WorkStand, IHeater
{
    [Header("FrierHeater")] public int frierHeaterID = 0;
    public Switch sw;
    public Renderer frierRenderer;
    public Renderer lightIndicator;
    private Material lightIndicatorMaterial;
    private Tweener lightIndicatorTween;
    public float bakeDivider = 10f;

    public event Action<bool> OnHeat;

    bool isFilled;

    /// <summary>
    /// Only a real change moves objects: the heat object for the current mode sits at its recorded
    /// start position and the other is dropped 10 units below its own. Awake's false assignment
    /// matches the default, so nothing moves before Start has recorded those positions.
    /// </summary>
    public bool IsFilled
    {
        get { return isFilled; }
        set
        {
            if (isFilled != value) {
                if (value) {
                    OilHeat.transform.position = OilHeatZero;
                    BakingHeat.transform.position = new Vector3(BakingHeatZero.x,BakingHeatZero.y - 10,BakingHeatZero.z);
                }
                else {
                    OilHeat.transform.position = new Vector3(OilHeatZero.x,OilHeatZero.y - 10,OilHeatZero.z);
                    BakingHeat.transform.position = BakingHeatZero;
                }
            }
            isFilled = value;
        }
    } // true - масло, false - выпарка
    
    public bool IsOn { get; private set; }

    public float Heat
    {
        get
        {
            if (IsFilled)
            {
                return sw != null ? sw.Value : 0;
            }

            return sw != null ? (float)sw.Value / bakeDivider : 0;
        }
    }

    public GameObject Oil;
    public float OilWear;

    private bool OilDispenserWorkingNow;
    private Vector3 OilHeatZero;
    private Vector3 BakingHeatZero;

    [SerializeField]
    private Transform oilEmptyPositionTransform;
    [SerializeField]
    private Transform oilFillPositionTransform;
    [SerializeField]
    private float oilFillTime;

    [SerializeField]
    private AnimationCurve fillPositionAnimationCurve;

    /// <summary>
    /// Changed by one for each trigger enter or exit of a collider whose own GameObject holds a
    /// ProductPart.
    /// </summary>
    private int ProductCountInFrier;

    public GameObject OilHeat;
    public GameObject BakingHeat;

    public List<GameObject> ProductsInOil;

    [SerializeField]
    private ParticleSystem _oilSparks;

    [SerializeField]
    private ParticleSystem optionalOilActiveParticles;
    
    public override bool SaveInDefaultSave => true;
    public override int SavePriority => 303;
    public override ISavePack SaveYourself()
    {
        return new FrierSaver()
        {
            id = frierHeaterID,
            OilWear = OilWear,
            isFilled = isFilled,
            productCountInFrier = ProductCountInFrier
        };
    }
    public override void Awake()
    {
        Game.KitchenServices?.ObjectContainer?.RegisterObject<FrierHeater>(this);
        IsFilled = false;
        base.Awake();
        lightIndicatorMaterial = lightIndicator.material;
        sw.OnSwitchOn += () => { Set(true); };
        sw.OnSwitchOff += () => { Set(false); };
    }

    private void Start()
    {
        // Both start positions are read here, then the oil heat object is dropped to match the
        // unfilled state set in Awake.
        OilHeatZero = OilHeat.transform.position;
        BakingHeatZero = BakingHeat.transform.position;
        OilHeat.transform.position = new Vector3(OilHeatZero.x,OilHeatZero.y - 10,OilHeatZero.z);
    }

    public virtual void Update()
    {
        // OilWear grows by elapsed seconds, so three seconds of frying with at least one part
        // inside adds 3.
        if (IsFilled && IsOn && ProductCountInFrier > 0)
        {
            OilWear += Time.deltaTime;
            if (_oilSparks != null)
            {
                if (!_oilSparks.isPlaying)
                {
                    _oilSparks.Play();
                }
                
            }
        }else if (_oilSparks != null)
        {
            if (_oilSparks.isPlaying)
            {
                _oilSparks.Stop();
            }
        }
        if (IsOn && IsFilled)
        {
            if (optionalOilActiveParticles != null)
            {
               
                if (!optionalOilActiveParticles.isPlaying)
                {
                    optionalOilActiveParticles.Play();
                }
                
            }
        }else if (!IsOn || !IsFilled)
        {
            if (optionalOilActiveParticles != null)
            {
                if (optionalOilActiveParticles.isPlaying)
                {
                    optionalOilActiveParticles.Stop();
                }
                
            }
        }
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        Game.KitchenServices?.ObjectContainer?.UnRegisterObject<FrierHeater>(this);
    }
    
    public class FrierSaver : ISavePack
    {
        public int id;
        public bool isFilled;
        public int productCountInFrier;
        public float OilWear;
        /// <summary>
        /// Every registered heater whose id matches gets the saved values; a filled one has its oil
        /// placed at the full position at once, as no fill animation runs.
        /// </summary>
        public void AfterLoad()
        {
            List<FrierHeater> all = Game.KitchenServices?.ObjectContainer.GetObjects<FrierHeater>(true);
            if (all != null)
            {
                foreach (var heater in all)
                {
                    if (heater.frierHeaterID == id)
                    {
                        heater.OilWear = OilWear;
                        heater.IsFilled = isFilled;
                        if (isFilled)
                        {
                            heater.InstantFill();
                        }

                        heater.ProductCountInFrier = productCountInFrier;
                    }
                }
            }
        }

        public void BeforeSave()
        {
            
        }

        /// <summary>
        /// No binary payload: returns false with id set to int.MinValue.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            data = null;
            id = int.MinValue;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
            
        }
    }

    private void Set(bool on)
    {
        // Handlers run before IsOn changes, so they still see the previous state.
        if (OnHeat != null)
            OnHeat(on);

        IsOn = on;

        Material mat = frierRenderer.material;
        if (on)
        {
            mat.SetFloat("_EmissionToggle", 1);
        }
        else
        {
            mat.SetFloat("_EmissionToggle", 0);
        }
        // Reading material yields this renderer's own instance; it is written back after the
        // toggle.
        frierRenderer.material = mat;

        // The running indicator fade is killed so rapid toggles do not leave two tweens driving
        // the same colour.
        lightIndicatorTween.Kill();
        lightIndicatorTween = lightIndicatorMaterial.DOColor(on ? Color.white : Color.black, "_EmissionColor", 0.1f);
    }

    public void StartFillingByOil()
    {
        // Ignored while a fill or drain is running or when already full; StartDumping is the
        // mirror case.
        if (!OilDispenserWorkingNow && !IsFilled)
        {
            StartCoroutine(Filling());
        }
    }
    public void StartDumping()
    {
        if (!OilDispenserWorkingNow && IsFilled)
        {
            StartCoroutine(Dumping());
        }
    }

    public void InstantFill()
    {
        SetOilFillPosition(1);
    }

    IEnumerator Filling()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("OilPump",transform);
        OilDispenserWorkingNow = true;
        // Oil rises only after a 1.5 s pump delay, and IsFilled flips only at the very end, so
        // Heat keeps the divided value throughout. With an oilFillTime of zero or less, the loop
        // is skipped and the oil is set straight to full.
        yield return new WaitForSeconds(1.5f);
        float currentTime = 0;
        Oil.SetActive(true);
        while (currentTime < oilFillTime)
        {
            currentTime += Time.deltaTime;
            float fillRatio = currentTime / oilFillTime;
            SetOilFillPosition(fillRatio);
            yield return new WaitForEndOfFrame();
        }
        SetOilFillPosition(1);
        OilDispenserWorkingNow = false;
        IsFilled = true;
    }

    IEnumerator Dumping()
    {
        MasterAudio.PlaySound3DAtTransformAndForget("OilDrain",transform);
        OilDispenserWorkingNow = true;
        float currentTime = 0;
        Oil.SetActive(true);
        while (currentTime < oilFillTime)
        {
            currentTime += Time.deltaTime;
            // The ratio falls from 1 to 0; for example, halfway through a 4 s drain it is 0.5.
            // IsFilled turns false only after the final snap to empty.
            float fillRatio = 1 - currentTime / oilFillTime;
            SetOilFillPosition(fillRatio);
            yield return new WaitForEndOfFrame();
        }
        SetOilFillPosition(0);
        OilDispenserWorkingNow = false;
        IsFilled = false;
    }

    private void SetOilFillPosition(float fillRatio)
    {
        // Vector3.Lerp clamps the ratio to 0..1, so the overshoot of the last frame never places
        // the oil past either end.
        Oil.transform.position = Vector3.Lerp(oilEmptyPositionTransform.position,oilFillPositionTransform.position ,fillRatio);
    }

    private void OnTriggerEnter(Collider other)
    {
        IMovable iMovable = other.gameObject.GetComponent<IMovable>();
        
        if (iMovable is ProductPart)
        {
            ProductCountInFrier++;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        IMovable iMovable = other.gameObject.GetComponent<IMovable>();
        
        if (iMovable is ProductPart)
        {
            ProductCountInFrier--;
        }
    }
}
