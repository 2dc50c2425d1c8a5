/*
 * Paint target on one renderer, holding the stain mask render textures, the resolution and the
 * multiplier. Initialize registers it with PaintManager and binds the masks to the renderer's
 * material. Its Id comes from PaintingSystemData when the component is reset in the editor or set
 * up from the context menu. Clone builds a temporary Paintable-layer collider from Mesh that
 * shares this object's masks and renderer, follows it every frame, and is destroyed after one
 * second.
 */
using UnityEngine;
using System.Collections;
using System;

public class PaintData : MonoBehaviour
{
    [SerializeField]
    [Header("Should be power of 2")]
    private int _resolution = 1024;
    [SerializeField]
    private float _multiplier = 1f;
    
    [Header("Setup if it's non-static object")]
    public Mesh Mesh;

    [Header("Set true if should disable original collider during painting")]
    public bool ShouldDisableCollider;

    [ReadOnly]
    public int Id;

    public bool IsPaintingEnabled { get; set; } = true;
    
    public RenderTexture StainMask;
    [HideInInspector]
    public RenderTexture StainNormalMask;

    new Renderer renderer;

    public event Action Initialized;

    public MeshCollider Collider { get; private set; }

    public PaintData ClonedObject { get; private set; }
    public PaintData ClonedObjectParent { get; private set; }

    public IMovable Movable { get; private set; }

    private void Awake()
    {
        Movable = GetComponentInParent<IMovable>();
        Collider = GetComponent<MeshCollider>();
    }

    public void Initialize()
    {
        // StainMaterial reads Renderer.material, which gives this renderer its own material
        // instance, so the textures set below affect only this object.
        if (StainMaterial == null)
        {
            Debug.LogErrorFormat("Stain material is null on {0}", gameObject.name);
            return;
        }

        PaintManager.Me.AddPaintData(this);
        StainMaterial.SetTexture("_StainMaskMap", StainMask);
        StainMaterial.SetTexture("_StainMaskNormalMap", StainNormalMask);

        Initialized?.Invoke();
    }

    void Update()
    {
        if (ClonedObject != null)
        {
            // The clone has no parent and is moved to match world position and rotation each frame
            // until it is destroyed.
            ClonedObject.transform.position = transform.position;
            ClonedObject.transform.rotation = transform.rotation;
        }
    }

    public Renderer Renderer
    {
        get
        {
            if (renderer == null)
                renderer = GetComponent<Renderer>();
            return renderer;
        }
        set
        {
            renderer = value;
        }
    }

    public Material StainMaterial => Renderer.material;

    public int Resolution
    {
        get
        {
            // Odd values fall back to 1024: 1023 returns 1024, while 1000 is returned unchanged.
            if (_resolution % 2 != 0)
                return 1024;
            return _resolution;
        }
        set
        {
            _resolution = value;
        }
    }

    /// <summary>
    /// Multiplier relative to resolution 1024
    /// </summary>
    public float Multiplier
    {
        get
        {
            // Zero, negative and NaN fail this test and give 1. Otherwise the value scales with
            // the raw _resolution, so a _multiplier of 1 at 2048 returns 2.
            if (!(_multiplier > 0f))
                return 1;
            return _multiplier * (_resolution / 1024f);
        }
        set
        {
            // Inverse of the getter: setting 2 at resolution 2048 stores 1.
            _multiplier = value / (_resolution / 1024f);
        }
    }

    /// <summary>
    /// The low-resolution mask is converted again on every access.
    /// </summary>
    public Texture2D ConvertedMask => PaintManager.ConvertToTexture2d(Renderer.material.GetTexture("_StainMaskMapLowRes"));

    public PaintData Clone()
    {
        // A destroyed clone compares equal to null, so after the one-second cleanup the next call
        // builds a fresh one.
        if (ClonedObject == null)
        {
            GameObject clonedGameObject = new GameObject();
            var returnObject = clonedGameObject.AddComponent<PaintData>();
            
            clonedGameObject.transform.position = transform.position;
            clonedGameObject.transform.rotation = transform.rotation;
            // lossyScale is the world scale, and with no parent it becomes the clone's exact
            // scale.
            clonedGameObject.transform.localScale = transform.lossyScale;

            clonedGameObject.AddComponent<MeshFilter>().mesh = Mesh;
            clonedGameObject.AddComponent<MeshCollider>().sharedMesh = Mesh;
            clonedGameObject.layer = LayerMask.NameToLayer("Paintable");

            ClonedObject = returnObject.Copy(this);
            ClonedObject.ClonedObjectParent = this;
            // AddComponent ran the clone's Awake before its MeshCollider existed, so Collider is
            // set again here.
            ClonedObject.Collider = ClonedObject.GetComponent<MeshCollider>();

            if (ShouldDisableCollider)
            {
                Collider.enabled = false;
            }
            // After one second, the original collider is re-enabled if it was disabled and the
            // clone GameObject is destroyed; the coroutine runs on this component.
            StartCoroutine(WaitTime(1f, () =>
            {
                WaitCoroutine();
            }));
            IEnumerator WaitTime(float time, System.Action callback)
            {
                yield return new WaitForSeconds(time);
                callback();
            }
            void WaitCoroutine()
            {
                if (ShouldDisableCollider)
                {
                    Collider.enabled = true;
                }
                Destroy(clonedGameObject);
            }
        }

        return ClonedObject;
    }

    public PaintData Copy(PaintData paintData)
    {
        // References are assigned rather than duplicated, so the clone paints into the same
        // RenderTextures and uses the same Renderer.
        Id = paintData.Id;
        StainMask = paintData.StainMask;
        StainNormalMask = paintData.StainNormalMask;
        Renderer = paintData.Renderer;
        _resolution = paintData._resolution;
        _multiplier = paintData._multiplier;

        return this;
    }

    [ContextMenu("Setup initial data")]
    public void SetupInitialData()
    {
        Id = PaintingSystemData.Instance.GenerateId();
        PaintingSystemData.Instance.RegisterPaintData(this);
    }

    [ContextMenu("Clear stains")]
    public void Clear()
    {
        if (Renderer == null || Renderer.materials.Length == 0)
            return;
        
        // The mask is reset to the Alpha texture from Resources, the low-res and normal slots are
        // emptied, and the object leaves PaintManager.
        var alphaTexture = Resources.Load<Texture>($"BrushData/Alpha");
        Renderer.material.SetTexture("_StainMaskMap", alphaTexture);
        Renderer.material.SetTexture("_StainMaskMapLowRes", null);
        Renderer.material.SetTexture("_StainMaskNormalMap", null);
        PaintManager.Me.RemovePaintData(this);
    }

    public void TryClearStainsTextures()
    {
        // Unlike Clear, this wipes the existing render textures in place and keeps the
        // registration.
        TryClearMaterialTexture("_StainMaskMap");
        TryClearMaterialTexture("_StainMaskMapLowRes");
        TryClearMaterialTexture("_StainMaskNormalMap");
    }

    private void TryClearMaterialTexture(string textureName)
    {
        // Properties the material lacks, and textures that are not RenderTextures, are skipped.
        if (!Renderer.material.HasProperty(textureName)) return;

        var renderTexture = Renderer.material.GetTexture(textureName) as RenderTexture;

        if (renderTexture != null)
            PaintManager.ClearRT(renderTexture);
    }

    private void OnDestroy()
    {
        if (PaintManager.Me != null)
        {
            PaintManager.Me.RemovePaintData(this);
        }
    }

    void Reset()
    {
        // An already registered Id is kept; otherwise a new one is generated and registered.
        if (PaintingSystemData.Instance.IsAlreadyRegistered(Id) == false)
        {
            SetupInitialData();
        }
    }
}
