/*
 * Drives the look and rules of a nigiri: a rice base shaped by repeated PerformShape calls,
 * optional wasabi, the first attached product shown on top, and an optional nori stripe. Nigiri
 * owns three serialized visualisation objects, hands itself to each in Awake, and then forwards
 * state changes to them: shape progress goes to the rice blend shapes, attach calls go to the
 * attached-product renderers, and nori calls go to the wrap renderer. The attachable mesh
 * configuration index chosen for the product is cached in attachedMeshIdx and reused for the nori
 * stripe and position lookups, so attaching or showing the attach hologram has to happen before
 * nori wrapping. Saved state is restored through Load, which replays the same calls without
 * animation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using LanleTix;
using Configuration;

namespace Sushi
{
    /// <summary>
    /// Rice and wasabi use the same blend shape indices, so both meshes deform together as the rice
    /// is shaped.
    /// </summary>
    [Serializable]
    public class NigiriRiceVisualisation : NigiriVisualisation
    {
        [SerializeField] private SkinnedMeshRenderer riceSkinnedMeshRenderer = default;
        [SerializeField] private SkinnedMeshRenderer wasabiSkinnedMeshRenderer = default;
        /// <summary>
        /// Blend shape index whose weight rises as rescaled progress goes from 0.5 to 1.
        /// </summary>
        [SerializeField] private int failBlendIdx = default;
        /// <summary>
        /// Blend shape index at full weight at rescaled progress 0, falling to none at 0.5.
        /// </summary>
        [SerializeField] private int unformedBlendIdx = default;
        /// <summary>
        /// Duration of the wasabi reveal tween; ignored when SetWasabi is called without animation.
        /// </summary>
        [SerializeField] private float wasabiAnimationSeconds = 0.5f;
        /// <summary>
        /// Fade origin on the wasabi material; the reveal radius grows from here to the distance to
        /// wasabiVisibleEndPosition.
        /// </summary>
        [SerializeField] private Vector3 wasabiVisibleBeginPosition = default;
        [SerializeField] private Vector3 wasabiVisibleEndPosition = default;
        /// <summary>
        /// Band of rescaled progress, within 0..1, onto which the configured proper shape range is
        /// mapped for display.
        /// </summary>
        [SerializeField] private Vector2 visuallyProperShapeRange = default;

        /// <summary>
        /// The name is kept beside the ID because DOFloat addresses the shader property by name.
        /// </summary>
        private static readonly string FadeRadiusName = "_FadeRadius";
        private static readonly string FadeOriginName = "_FadeOrigin";
        private static readonly int FadeRadius = Shader.PropertyToID(FadeRadiusName);
        private static readonly int FadeOrigin = Shader.PropertyToID(FadeOriginName);

        /// <summary>
        /// Obtained through Renderer.material in OnAwake, so fade changes apply to this wasabi
        /// renderer's own material instance.
        /// </summary>
        private Material wasabiRendererMaterial = default;

        public override void OnAwake(Nigiri nigiri)
        {
            base.OnAwake(nigiri);

            // Sets the starting blend weights from the owner's progress, which is still 0 on a
            // fresh Awake.
            UpdateShape(nigiri.ShapeProgress);

            wasabiRendererMaterial = wasabiSkinnedMeshRenderer.material;
            wasabiRendererMaterial.SetVector(FadeOrigin, wasabiVisibleBeginPosition);
            // Wasabi stays hidden until SetWasabi enables the renderer.
            wasabiSkinnedMeshRenderer.enabled = false;
        }
        
        /// <summary>
        /// Rescaled progress 0 gives the unformed shape at full weight, 0.5 gives neither blend
        /// shape, and 1 gives the fail shape at full weight; for example 0.25 yields unformed
        /// weight 50 and fail weight 0, while 0.75 yields 0 and 50.
        /// </summary>
        public void UpdateShape(float shapeProgress)
        {
            shapeProgress = RescaleShapeProgress(shapeProgress);
            
            var goodBlend = Mathf.Clamp01(1f - shapeProgress * 2f);
            var badBlend = Mathf.Clamp01((shapeProgress - 0.5f) * 2f);
            
            // Unity blend shape weights run from 0 to 100, hence the scaling.
            riceSkinnedMeshRenderer.SetBlendShapeWeight(unformedBlendIdx, goodBlend * 100f);
            riceSkinnedMeshRenderer.SetBlendShapeWeight(failBlendIdx, badBlend * 100f);
            wasabiSkinnedMeshRenderer.SetBlendShapeWeight(unformedBlendIdx, goodBlend * 100f);
            wasabiSkinnedMeshRenderer.SetBlendShapeWeight(failBlendIdx, badBlend * 100f);
        }
        
        public void SetWasabi(bool animated)
        {
            // Radius at which the whole wasabi is revealed.
            var animationDistance = Vector3.Distance(wasabiVisibleBeginPosition, wasabiVisibleEndPosition);

            wasabiSkinnedMeshRenderer.enabled = true;
            // Reset to zero first so every reveal starts from nothing, even on a repeated call.
            wasabiRendererMaterial.SetFloat(FadeRadius, 0f);
            // Without animation the tween has zero duration, so the radius goes to full straight
            // away.
            wasabiRendererMaterial.DOFloat(animationDistance, FadeRadiusName, animated ? wasabiAnimationSeconds : 0f);
        }

        /// <summary>
        /// Piecewise-linear map in three bands: [0, proper.x) onto [0, visual.x), [proper.x,
        /// proper.y) onto [visual.x, visual.y), and [proper.y, 1] onto [visual.y, 1]. With proper
        /// range (0.4, 0.6) and visual range (0.45, 0.55), progress 0.2 maps to 0.2/0.4*0.45 =
        /// 0.225, 0.5 maps to 0.45 + 0.5*0.1 = 0.5, and 0.8 maps to 0.55 + 0.5*0.45 = 0.775.
        /// </summary>
        private float RescaleShapeProgress(float shapeProgress)
        {
            var properRange = Game.Configurations.Sushi.Nigiri.ProperShapeRange;
            
            // These defaults describe the top band, used when progress is at or above the proper
            // range's upper bound.
            var progressMin = properRange.y;
            var progressMax = 1f;

            var shapeProgressMin = visuallyProperShapeRange.y;
            var shapeProgressMax = 1f;
            
            if (shapeProgress < properRange.x)
            {
                progressMin = 0f;
                progressMax = properRange.x;

                shapeProgressMin = 0f;
                shapeProgressMax = visuallyProperShapeRange.x;
            }
            else if (shapeProgress < properRange.y)
            {
                progressMin = properRange.x;
                progressMax = properRange.y;

                shapeProgressMin = visuallyProperShapeRange.x;
                shapeProgressMax = visuallyProperShapeRange.y;
            }
            
            // Linear interpolation of progress within the chosen band.
            return (shapeProgress - progressMin) / (progressMax - progressMin) * (shapeProgressMax - shapeProgressMin) + shapeProgressMin;
        }
    }

    /// <summary>
    /// Shows the attached product either through a skinned renderer, for meshes with blend shapes
    /// that can deform on attach, or through a static mesh renderer; SelectRenderer keeps just one
    /// of the two active.
    /// </summary>
    [Serializable]
    public class NigiriAttachedProductVisualisation : NigiriVisualisation
    {
        /// <summary>
        /// Separates a hologram preview from a real product, so hiding the hologram never hides an
        /// attached product.
        /// </summary>
        private enum State
        {
            Disabled,
            Hologram,
            Active
        }

        [SerializeField] private MeshRenderer attachableObjectMeshRenderer = default;
        [SerializeField] private MeshFilter attachableObjectMeshFilter = default;
        [SerializeField] private SkinnedMeshRenderer attachableSkinnedMeshRenderer = default;
        [SerializeField] private Material hologramMaterial = default;
        [SerializeField] private float attachDeformationTime = 0.5f;

        /// <summary>
        /// Single reusable bake target, created lazily in BakeSkinnedMesh and destroyed in
        /// OnDestroy.
        /// </summary>
        private Mesh bakedAttachableMesh = default;

        private State currentState = default;
        /// <summary>
        /// Kept across the animated attach so OnAttachComplete can invoke it once the tween ends.
        /// </summary>
        private Action attachCompleteCallback = default;

        /// <summary>
        /// Exposed so Nigiri can register the final static renderer with its physics controller.
        /// </summary>
        public MeshRenderer AttachableObjectMeshRenderer => attachableObjectMeshRenderer;

        public override void OnAwake(Nigiri nigiri)
        {
            base.OnAwake(nigiri);
            
            attachableSkinnedMeshRenderer.gameObject.SetActive(false);
            attachableObjectMeshRenderer.gameObject.SetActive(false);

            currentState = State.Disabled;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            // The baked mesh is created at runtime with new Mesh, so it is destroyed here
            // explicitly.
            if (bakedAttachableMesh != null)
            {
                UnityEngine.Object.Destroy(bakedAttachableMesh);
                bakedAttachableMesh = null;
            }
        }

        /// <summary>
        /// An animated attach needs blend shapes: the skinned renderer tweens blend shape 0 from 0
        /// to 100 and the static renderer takes over in OnAttachComplete, so the callback fires
        /// after the tween. Otherwise the final shape goes straight onto the static renderer and
        /// the callback runs before Show returns.
        /// </summary>
        public void Show(Mesh meshTemplate, ProductPartStats productPartStats, Material[] materials, Vector3 localPosition, Action attachCompleteCallback, bool withAnimation = true)
        {
            // Builds the mesh instance from the template and stats; its blend shape count picks
            // the path below.
            var mesh = BlendablePart.CreateThermalsCorrectMeshInstance(meshTemplate, productPartStats);
            
            if (withAnimation && mesh.blendShapeCount > 0)
            {
                this.attachCompleteCallback = attachCompleteCallback;
                attachableSkinnedMeshRenderer.sharedMesh = mesh;
                attachableSkinnedMeshRenderer.materials = materials;

                // Starting from the undeformed pose makes the tween always run the full 0 to 100.
                attachableSkinnedMeshRenderer.SetBlendShapeWeight(0, 0f);
                SelectRenderer(true);
                
                DOTween.To(() => attachableSkinnedMeshRenderer.GetBlendShapeWeight(0), (val) => attachableSkinnedMeshRenderer.SetBlendShapeWeight(0, val), 100f, attachDeformationTime).OnComplete(OnAttachComplete);
            }
            else
            {
                if (mesh.blendShapeCount > 0)
                {
                    attachableSkinnedMeshRenderer.sharedMesh = mesh;
                    attachableSkinnedMeshRenderer.SetBlendShapeWeight(0, 100f);
                    // The skinned renderer serves only as a bake source at full weight here;
                    // SelectRenderer(false) below deactivates it.
                    attachableObjectMeshFilter.sharedMesh = BakeSkinnedMesh();
                }
                else
                {
                    attachableObjectMeshFilter.sharedMesh = mesh;
                }
                attachableObjectMeshRenderer.materials = materials;
                
                SelectRenderer(false);
                
                // The outline is added only once the static renderer is final; the animated path
                // does this in OnAttachComplete.
                nigiri.customOutline.Add(attachableObjectMeshRenderer);
                attachCompleteCallback?.Invoke();
            }

            UpdateRendererLocalPositions(localPosition);
            
            // Set to Active at once, even while the tween runs, so HideAttachHologram no longer
            // touches these renderers.
            currentState = State.Active;
        }

        /// <summary>
        /// Freezes the tween's end pose into the static renderer, copies the skinned renderer's
        /// materials over, then finishes with the same outline and callback steps as the
        /// non-animated path.
        /// </summary>
        private void OnAttachComplete()
        {
            attachableObjectMeshFilter.mesh = BakeSkinnedMesh();
            attachableSkinnedMeshRenderer.gameObject.SetActive(false);
            attachableObjectMeshRenderer.materials = attachableSkinnedMeshRenderer.materials;
            attachableObjectMeshRenderer.gameObject.SetActive(true);
            
            nigiri.customOutline.Add(attachableObjectMeshRenderer);
            attachCompleteCallback?.Invoke();
        }
        
        /// <summary>
        /// Returns the same Mesh object on every call, overwriting its contents, so a filter
        /// holding it shows the latest bake.
        /// </summary>
        private Mesh BakeSkinnedMesh()
        {
            if (bakedAttachableMesh == null)
            {
                bakedAttachableMesh = new Mesh();
            }
            
            attachableSkinnedMeshRenderer.BakeMesh(bakedAttachableMesh);
            // Recalculated so the mesh bounds match the freshly baked vertices.
            bakedAttachableMesh.RecalculateBounds();
            return bakedAttachableMesh;
        }

        /// <summary>
        /// Previews the product with the hologram material; skinned meshes are shown at full blend
        /// weight so the preview matches the attached end shape.
        /// </summary>
        public void ShowHologram(Mesh mesh, Vector3 position)
        {
            if (mesh.blendShapeCount > 0)
            {
                attachableSkinnedMeshRenderer.sharedMesh = mesh;
                attachableSkinnedMeshRenderer.material = hologramMaterial;
                attachableSkinnedMeshRenderer.SetBlendShapeWeight(0, 100f);
                SelectRenderer(true);
            }
            else
            {
                attachableObjectMeshFilter.mesh = mesh;
                attachableObjectMeshRenderer.material = hologramMaterial;
                SelectRenderer(false);
            }
            
            currentState = State.Hologram;
            UpdateRendererLocalPositions(position);
        }
        
        /// <summary>
        /// Acts only in the Hologram state, leaving an attached product visible.
        /// </summary>
        public void HideAttachHologram()
        {
            if (currentState == State.Hologram)
            {
                attachableObjectMeshRenderer.gameObject.SetActive(false);
                attachableSkinnedMeshRenderer.gameObject.SetActive(false);

                currentState = State.Disabled;
            }
        }

        private void SelectRenderer(bool skinned)
        {
            attachableObjectMeshRenderer.gameObject.SetActive(!skinned);
            attachableSkinnedMeshRenderer.gameObject.SetActive(skinned);
        }
        
        /// <summary>
        /// Both renderers move together so switching between them never shifts the product.
        /// </summary>
        private void UpdateRendererLocalPositions(Vector3 localPosition)
        {
            attachableSkinnedMeshRenderer.transform.localPosition = localPosition;
            attachableObjectMeshRenderer.transform.localPosition = localPosition;
        }
    }

    /// <summary>
    /// A single renderer for the nori stripe, switched between hologram and final materials, with
    /// the same state guard as the attached product visualisation.
    /// </summary>
    [Serializable]
    public class NigiriNoriWrapVisualisation : NigiriVisualisation
    {
        private enum State
        {
            Disabled,
            Hologram,
            Active
        }

        [SerializeField] private MeshRenderer noriWrapRenderer = default;
        [SerializeField] private MeshFilter noriWrapMeshFilter = default;
        [SerializeField] private Material noriWrapMaterial = default;
        [SerializeField] private Material hologramMaterial = default;

        private State currentState = default;

        public override void OnAwake(Nigiri nigiri)
        {
            base.OnAwake(nigiri);

            noriWrapRenderer.gameObject.SetActive(false);
            currentState = State.Disabled;
        }

        public void ShowHologram(Mesh mesh)
        {
            noriWrapMeshFilter.mesh = mesh;
            noriWrapRenderer.material = hologramMaterial;
            noriWrapRenderer.gameObject.SetActive(true);
            currentState = State.Hologram;
        }

        /// <summary>
        /// Hides only a hologram, never a wrap shown through Show.
        /// </summary>
        public void HideHologram()
        {
            if (currentState == State.Hologram)
            {
                noriWrapRenderer.gameObject.SetActive(false);
                currentState = State.Disabled;
            }
        }

        /// <summary>
        /// Replaces any hologram with the nori material and marks the wrap as active.
        /// </summary>
        public void Show(Mesh mesh)
        {
            noriWrapMeshFilter.mesh = mesh;
            noriWrapRenderer.material = noriWrapMaterial;
            noriWrapRenderer.gameObject.SetActive(true);
            currentState = State.Active;
        }
    }
    
    /// <summary>
    /// Base for the visualisation parts; OnAwake has to run before the other members, since they
    /// read the protected nigiri reference it sets.
    /// </summary>
    public abstract class NigiriVisualisation
    {
        protected Nigiri nigiri = default;
        
        public virtual void OnAwake(Nigiri nigiri)
        {
            this.nigiri = nigiri;
        }

        public virtual void OnDestroy()
        {
        }
    }

    /// <summary>
    /// Builds on SushiProductPart, whose AttachedProducts list records what sits on the rice; most
    /// of the Can checks below read its count.
    /// </summary>
    public class Nigiri : SushiProductPart
    {
        /// <summary>
        /// One entry per attachable product mesh, indexed by TryGetNigiriMeshArrayIndexForPartId;
        /// the same index selects the matching nori stripe.
        /// </summary>
        [Serializable]
        private class AttachableMeshConfiguration
        {
            public Vector3 attachableMeshLocalPosition = default;
            public Mesh attachedMesh = default;
            public Mesh noriStripe = default;
        }
        
        /// <summary>
        /// The setter clamps to 0..1 and immediately re-weights the rice and wasabi blend shapes.
        /// </summary>
        public float ShapeProgress
        {
            get => shapeProgress;
            set
            {
                shapeProgress = Mathf.Clamp01(value);
                UpdateShape();
            }
        }

        /// <summary>
        /// Inclusive at both ends of the configured range.
        /// </summary>
        public bool HasProperShape =>
            shapeProgress >= ProperShapeRange.x &&
            shapeProgress <= ProperShapeRange.y;

        public ProductPartStats RiceProductPartStats { get; private set; }
        public ProductPartStats WasabiProductPartStats { get; private set; }
        /// <summary>
        /// Wasabi presence is inferred from its stats, so null stats mean no wasabi.
        /// </summary>
        public bool HasWasabi => WasabiProductPartStats != null;

        public bool HasNoriWrap { get; private set; } = false;
        public UnityEngine.Vector2 ProperShapeRange => Game.Configurations.Sushi.Nigiri.ProperShapeRange;
        public bool IsConsideredRiceOnly => AttachedProducts.Count == 0;
        
        /// <summary>
        /// Progress units per second added by PerformShape.
        /// </summary>
        [SerializeField] private float shapeSpeed = 0f;
        
        [HeaderAttribute("Nigiri Visualisations")]
        [SerializeField] private NigiriRiceVisualisation riceVisualisation = null;
        [SerializeField] private NigiriAttachedProductVisualisation attachedProductVisualisation = null;
        [SerializeField] private NigiriNoriWrapVisualisation noriVisualisation = null;
        
        [SerializeField] private Vector3 defaultAttachedRendererPosition = default;
        [SerializeField] private List<AttachableMeshConfiguration> attachableMeshConfigs;

        private List<NigiriVisualisation> visualisations;
        private float shapeProgress = 0f;
        /// <summary>
        /// Index into attachableMeshConfigs set by the last attach or attach-hologram call, -1 when
        /// the lookup failed; read later by nori and position lookups.
        /// </summary>
        private int attachedMeshIdx = -1;

        public override void Awake()
        {
            base.Awake();
            // The list order fixes the order of the OnAwake and OnDestroy calls; the rice part
            // reads ShapeProgress in its OnAwake.
            visualisations = new List<NigiriVisualisation> {attachedProductVisualisation, noriVisualisation, riceVisualisation};
            visualisations.ForEach(x => x.OnAwake(this));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            visualisations.ForEach(x => x.OnDestroy());
        }

        public override ISavePack SaveYourself() => new NigiriSave().Set(this);
        /// <summary>
        /// Replays saved state through the same calls used in play, without animation. The attached
        /// visual is refreshed first because it sets attachedMeshIdx, which WrapNori then uses to
        /// pick the stripe mesh.
        /// </summary>
        public void Load(NigiriSave nigiriSave)
        {
            if (AttachedProducts.Count > 0)
            {
                RefreshAttachedProductVisualization(false);
            }
            
            SetRiceStats(nigiriSave.riceProductPartStats);
            
            if (nigiriSave.wasabiProductPartStats != null)
            {
                AddWasabi(nigiriSave.wasabiProductPartStats, false);
            }

            // Assigned through the property so the value is clamped and the blend shapes update.
            ShapeProgress = nigiriSave.shapeProgress;

            if (nigiriSave.hasNoriWrap)
            {
                WrapNori();
            }
        }
        
        /// <summary>
        /// Adds the attached products' quantities scaled by 0.001; for example quantities 50 and 30
        /// add 0.08 to the base mass.
        /// </summary>
        public override float GetMass()
        {
            var mass = base.GetMass();

            var aggregatedProductMass = 0f;
            foreach (var product in AttachedProducts)
            {
                aggregatedProductMass += product.Quantity;
            }
            
            return mass + aggregatedProductMass * 0.001f;
        }

        public bool CanShape()
        {
            // Shaping stops once anything is placed on the rice or progress reaches 1.
            return !HasWasabi && AttachedProducts.Count == 0 && shapeProgress < 1;
        }
        
        /// <summary>
        /// Frame-rate independent: with shapeSpeed 0.5, two seconds of calls raise progress by 1,
        /// with the setter clamping the result. Progress beyond the proper range raises the
        /// failBlendIdx weight.
        /// </summary>
        public void PerformShape()
        {
            ShapeProgress += Time.deltaTime * shapeSpeed;
        }

        private void UpdateShape() => riceVisualisation.UpdateShape(shapeProgress);

        public void SetRiceStats(ProductPartStats productPartStats) => RiceProductPartStats = productPartStats;
        
        /// <summary>
        /// Wasabi has to go on before any product is attached.
        /// </summary>
        public bool CanAddWasabi() => !HasWasabi && AttachedProducts.Count == 0;

        public void AddWasabi(ProductPartStats productPartStats, bool animated)
        {
            WasabiProductPartStats = productPartStats;
            riceVisualisation.SetWasabi(animated);
        }

        public bool CanAttach() => AttachedProducts.Count == 0;

        /// <summary>
        /// Records the product's data, shows it on the rice, then destroys the source part's
        /// GameObject, leaving the data record as the only trace.
        /// </summary>
        public void AttachProductPart(ProductPart part, bool withAnimation = true)
        {
            AddAttachedProduct(SushiProductDataUtils.GetProductData(part));
            RefreshAttachedProductVisualization(withAnimation);
            UnityEngine.Object.Destroy(part.gameObject);
        }

        /// <summary>
        /// Only the first attached product is visualised; its id selects the mesh, position and
        /// materials.
        /// </summary>
        private void RefreshAttachedProductVisualization(bool withAnimation)
        {
            var firstAttachedProductData = AttachedProducts[0];
            
            var firstAttachedProductId = firstAttachedProductData.ProductId;
            var firstAttachedProductPartStats = firstAttachedProductData.ProductPartStats;
            var attachableMesh = GetAttachableMesh(firstAttachedProductId, out attachedMeshIdx);
            var attachableLocalPosition = GetAttachableLocalPosition(attachedMeshIdx);
            attachedProductVisualisation.Show(
                attachableMesh, 
                firstAttachedProductPartStats, 
                GetAttachableMaterials(firstAttachedProductId), 
                attachableLocalPosition,
                () =>
                {
                    // IMPORTANT! Has to be done after first container outline is added.
                    if (IsHovered)
                    {
                        ShowOutline(false);
                        ShowOutline(true);
                    }
                    
                    // Registers the final static renderer with the physics controller, then
                    // recomputes bounds so they include it.
                    physicsController.Renderers.AddDistinct(attachedProductVisualisation.AttachableObjectMeshRenderer);
                    UpdateBounds();
                },
                withAnimation);
        }

        /// <summary>
        /// Also overwrites attachedMeshIdx, which the later nori and position lookups read.
        /// </summary>
        public void ShowAttachHologram(int partId)
        {
            var mesh = GetAttachableMesh(partId, out attachedMeshIdx);
            var position = GetAttachableLocalPosition(attachedMeshIdx);
            
            attachedProductVisualisation.ShowHologram(mesh, position);
        }

        public void HideAttachHologram()
        {
            attachedProductVisualisation.HideAttachHologram();
        }

        /// <summary>
        /// Prefers the index cached by an earlier attach or hologram, then the configuration lookup
        /// for the part's ID, and finally the serialized default with a warning.
        /// </summary>
        public Vector3 GetAttachableLocalPosition(ProductPart part)
        {
            if (attachedMeshIdx != -1)
            {
                return attachableMeshConfigs[attachedMeshIdx].attachableMeshLocalPosition;
            }
            
            if (Game.Configurations.Sushi.Nigiri.TryGetNigiriMeshArrayIndexForPartId(part.ID, out var index))
            {
                return attachableMeshConfigs[index].attachableMeshLocalPosition;
            }
            
            Debug.LogWarning("Using default attached renderer position. This might indicate errors in Nigiri Config or logic.");
            return defaultAttachedRendererPosition;
        }

        /// <summary>
        /// Bounds-checked variant; the -1 from a failed mesh lookup falls through to the default
        /// position.
        /// </summary>
        private Vector3 GetAttachableLocalPosition(int index)
        {
            if (index >= 0 && index < attachableMeshConfigs.Count)
            {
                return attachableMeshConfigs[index].attachableMeshLocalPosition;
            }
            
            Debug.LogWarning("Using default attached renderer position. This might indicate errors in Nigiri Config or logic.");
            return defaultAttachedRendererPosition;
        }

        /// <summary>
        /// Yields null and index -1 when the configuration has no mesh entry for the part id.
        /// </summary>
        private Mesh GetAttachableMesh(int partId, out int index)
        {
            if (Game.Configurations.Sushi.Nigiri.TryGetNigiriMeshArrayIndexForPartId(partId, out var meshIndex))
            {
                index = meshIndex;
                return attachableMeshConfigs[meshIndex].attachedMesh;
            }

            index = -1;
            return null;
        }

        /// <summary>
        /// Loads each configured material asset in order; returns an empty array when the part id
        /// has no entry.
        /// </summary>
        private Material[] GetAttachableMaterials(int partId)
        {
            if (Game.Configurations.Sushi.Nigiri.TryGetNigiriMaterialsForPartId(partId, out var materials))
            {
                var materialArray = new Material[materials.Count];

                for (var i = 0; i < materials.Count; ++i)
                {
                    materialArray[i] = materials[i].LoadAsset<Material>();
                }

                return materialArray.ToArray();
            }

            return Array.Empty<Material>();
        }

        /// <summary>
        /// Nori needs a product on top, a properly shaped rice base and no existing wrap.
        /// </summary>
        public bool CanWrapNori() => AttachedProducts.Count > 0 && !HasNoriWrap && HasProperShape;
        
        /// <summary>
        /// The stripe mesh comes from the index cached by the last attach or hologram.
        /// </summary>
        public void WrapNori()
        {
            HasNoriWrap = true;
            noriVisualisation.Show(GetNoriStripeMesh(attachedMeshIdx));
        }

        public void ShowNoriHologram()
        {
            noriVisualisation.ShowHologram(GetNoriStripeMesh(attachedMeshIdx));
        }

        public void HideNoriHologram()
        {
            noriVisualisation.HideHologram();
        }

        /// <summary>
        /// Returns null with an error log when no valid index has been cached.
        /// </summary>
        private Mesh GetNoriStripeMesh(int index)
        {
            if (attachedMeshIdx >= 0 && attachedMeshIdx < attachableMeshConfigs.Count)
            {
                return attachableMeshConfigs[index].noriStripe;
            }
            
            Debug.LogError("Suitable nigiri nori stripe mesh not found!");
            return null;
        }
    }
}
