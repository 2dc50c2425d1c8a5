/*
 * Shows a hologram copy of a held decoration and moves it onto the surface below it, so the caller
 * can tell whether the decoration can be placed on a sushi plate. ExecuteContext builds two helper
 * objects from the decoration: a hologram that repeats its renderers, and an invisible trigger
 * object used for overlap tests. FixedUpdate raycasts down from the decoration each physics step
 * and snaps both helpers to the hit point. Update checks the trigger object for overlaps with
 * other decorations and turns the hologram red or green. Callers read IsPossibleToSetDecoration,
 * CurrentHologramPosition and LastHitPlate, and OnComplete destroys both helpers.
 */
using DG.Tweening;
using Rewired;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

[Serializable]
public class SushiPlateDecorationSetupStrategy : BaseContextStrategy
{
    private const float PLACING_DECORATION_MAXIMUM_SURFACE_ANGLE = 15.0f;
    private const int FAILED_BLEND_INDEX = 0;
    private const int UNFORMED_BLEND_INDEX = 1;

    public Vector3 CurrentHologramPosition { get; private set; }

    /// <summary>
    /// Holds the last plate the raycast landed on; it is not cleared when a later raycast hits
    /// something else or misses.
    /// </summary>
    public Sushi.SushiPlateContainer LastHitPlate { get; private set; }
    private float Context_SetupAdditionalUpOffset { get; set; }

    /// <summary>
    /// Reads state left by the latest FixedUpdate and Update: the stored hit must belong to a plate
    /// hierarchy and the overlap test must have found no other decoration.
    /// </summary>
    public bool IsPossibleToSetDecoration
    {
        get
        {
            if (!raycastHitSomething)
                return false;

            var hitPlate = hit.collider.GetComponentInParent<Sushi.SushiPlateContainer>();

            return !intersectionTestHitDecoration && hitPlate != null;
        }
    }

    private GameObject createdHologram;
    /// <summary>
    /// Pairs each hologram renderer with its mesh, so bounds can be measured in world space and the
    /// material swapped on every part.
    /// </summary>
    private List<Tuple<Renderer, Mesh>> hologramRenderingObjects;
    private GameObject source;
    private RaycastHit hit;

    private IDecorationItem srcDecorationItem;
    /// <summary>
    /// An invisible copy of the decoration's collision shape, made of triggers, that follows the
    /// hologram and is used only for overlap tests.
    /// </summary>
    private GameObject IntersectionTestGameObject { get; set; }
    private List<Collider> SweepTestColliders { get; set; }

    private bool raycastHitSomething;
    private bool intersectionTestHitDecoration;

    /// <summary>
    /// Returns after setup, with IsInitialized set and the callback run; the placement itself is
    /// then driven frame by frame from FixedUpdate and Update. SweepTestColliders must exist before
    /// PrepareSweepTestGameObject fills it.
    /// </summary>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        // Extra height above the surface, taken from the strategy's settings and added to every
        // snapped position.
        Context_SetupAdditionalUpOffset = GetFloatPropertyValue(strategy, "Context_SetupAdditionalUpOffset");

        SweepTestColliders = new List<Collider>();

        srcDecorationItem = SrcData.gameObject.GetComponent<IDecorationItem>();

        source = srcData.transform.gameObject;

        AddHologram(source);
        PrepareSweepTestGameObject(source);

        IsInitialized = true;
        callback?.Invoke();

        return this;
    }

    /// <summary>
    /// Builds a root object with the decoration's pose and world scale, then adds one child per
    /// renderer found anywhere under the decoration.
    /// </summary>
    private void AddHologram(GameObject decoration)
    {
        var renderersOnDecoration = new List<Renderer>();
        renderersOnDecoration.AddRange(decoration.GetComponentsInChildren<Renderer>().ToList());

        hologramRenderingObjects = new List<Tuple<Renderer, Mesh>>();

        var createdHologramObject = new GameObject(GetType().Name + "_Hologram");
        createdHologram = createdHologramObject;

        createdHologram.transform.position = decoration.transform.position;
        createdHologram.transform.rotation = decoration.transform.rotation;
        createdHologram.transform.localScale = decoration.transform.lossyScale;

        renderersOnDecoration.ForEach(render => GenerateHologramBasedOnRenderer(render, createdHologramObject));
    }

    /// <summary>
    /// Adds a component of the same concrete renderer type as the template, so a
    /// SkinnedMeshRenderer template gives a SkinnedMeshRenderer copy. That copy is what
    /// GetComponent fetches in the skinned branch. Every part starts with the red material.
    /// </summary>
    private void GenerateHologramBasedOnRenderer<T>(T template, GameObject parent) where T : Renderer
    {
        var hologramObject = new GameObject();

        var renderer = (hologramObject.AddComponent(template.GetType())) as Renderer;
        renderer.material = Game.Configurations.Common.Materials.RedHologramMaterial;

        var meshFilter = template.GetComponent<MeshFilter>();
        var skinnedMesh = template.GetComponent<SkinnedMeshRenderer>();

        Mesh mesh;

        // Static meshes get a MeshFilter that shares the source mesh. Skinned meshes share the
        // mesh and copy the weights of blend shapes 0 and 1, so the hologram matches the shape
        // currently shown.
        if(meshFilter != null)
        {
            var holomgramMeshFilter = hologramObject.AddComponent<MeshFilter>();
            mesh = meshFilter.sharedMesh;
            holomgramMeshFilter.sharedMesh = mesh;
        }
        else
        {
            var hologramSkinnedMesh = hologramObject.GetComponent<SkinnedMeshRenderer>();
            mesh = skinnedMesh.sharedMesh;
            hologramSkinnedMesh.sharedMesh = mesh;

            hologramSkinnedMesh.SetBlendShapeWeight(FAILED_BLEND_INDEX, skinnedMesh.GetBlendShapeWeight(FAILED_BLEND_INDEX));
            hologramSkinnedMesh.SetBlendShapeWeight(UNFORMED_BLEND_INDEX, skinnedMesh.GetBlendShapeWeight(UNFORMED_BLEND_INDEX));
        }

        hologramObject.transform.position = template.transform.position;
        hologramObject.transform.rotation = template.transform.rotation;
        hologramObject.transform.localScale = template.transform.lossyScale;

        // The child's world pose is set before parenting, and SetParent keeps world values by
        // default, so the part stays exactly over its source renderer.
        hologramObject.transform.SetParent(parent.transform);

        hologramRenderingObjects.Add(new Tuple<Renderer, Mesh>(renderer, mesh));
    }

    /// <summary>
    /// The helper object is created first because every later step adds colliders to it. Shape
    /// sources are tried in order: the decoration's own prediction colliders, then a box from its
    /// custom settings, then a box sized from its largest mesh. Every collider then goes into
    /// SweepTestColliders, and the whole object moves to the PredictCollision layer.
    /// </summary>
    private void PrepareSweepTestGameObject(GameObject decoration)
    {
        CreateSweepTestRigidbody(decoration);

        var prefabPredictionController = decoration.GetComponentInChildren<CollisionPredictionController>();
        var customDecorationSettings = decoration.GetComponent<CustomDecorationItemSettings>();

        if (prefabPredictionController != null)
        {
            prefabPredictionController.CollectColliders();
            InsertCollidersToSweepTest(prefabPredictionController.PredictionColliders);
        }
        else if (customDecorationSettings != null && customDecorationSettings.UseBoxColliderInsteadMeshCollider)
            AddBoxColliderToSweepTest(customDecorationSettings.CustomBoxSize, customDecorationSettings.CustomBoxPivot);
        else
            InsertCalculatedBoxColliderToSweepTest(decoration);

        foreach (Collider collider in IntersectionTestGameObject.GetComponentsInChildren<Collider>())
            SweepTestColliders.Add(collider);

        IntersectionTestGameObject.SetLayerRecursive(LayerMask.NameToLayer("PredictCollision"));
    }

    private void CreateSweepTestRigidbody(GameObject decoration)
    {
        IntersectionTestGameObject = new GameObject(GetType().Name + "_IntersectionTest")
        {
            transform =
            {
                position = decoration.transform.position,
                rotation = decoration.transform.rotation,
                localScale = decoration.transform.localScale
            }
        };
    }

    /// <summary>
    /// Mirrors each source collider as a trigger child of the helper object, using the same
    /// collider type and pose.
    /// </summary>
    private void InsertCollidersToSweepTest<T>(List<T> sourceColliders) where T : Collider
    {
        foreach (var collider in sourceColliders)
        {
            var sweepColliderObject = new GameObject();

            sweepColliderObject.transform.SetParent(IntersectionTestGameObject.transform);
            sweepColliderObject.transform.position      = collider.transform.position;
            sweepColliderObject.transform.rotation      = collider.transform.rotation;
            sweepColliderObject.transform.localScale    = collider.transform.localScale;

            var createdBasedOnTest = sweepColliderObject.AddComponent(collider.GetType());

            // Mesh copies share the source mesh and are made convex, because Unity accepts trigger
            // MeshColliders only when they are convex.
            if (collider is MeshCollider triggerMeshCollider)
                if (createdBasedOnTest is MeshCollider sweepMeshCollider)
                {
                    sweepMeshCollider.sharedMesh = triggerMeshCollider.sharedMesh;
                    sweepMeshCollider.convex = true;
                }

            ((Collider)createdBasedOnTest).isTrigger = true;
        }
    }

    /// <summary>
    /// Picks the mesh whose bounds give the largest x·y·z product. Skinned meshes are searched only
    /// when no MeshFilter mesh was found. The box uses that mesh's local bounds for size and
    /// center.
    /// </summary>
    private void InsertCalculatedBoxColliderToSweepTest(GameObject decoration)
    {
        var filters = decoration.GetComponentsInChildren<MeshFilter>();
        Mesh biggest = null;

        foreach (var filter in filters)
            if (biggest == null || GetMeshArea(filter.sharedMesh) > GetMeshArea(biggest))
                biggest = filter.sharedMesh;

        if (biggest == null)
            foreach (var skinned in decoration.GetComponentsInChildren<SkinnedMeshRenderer>())
                if (biggest == null || GetMeshArea(skinned.sharedMesh) > GetMeshArea(biggest))
                    biggest = skinned.sharedMesh;

        AddBoxColliderToSweepTest(biggest.bounds.size, biggest.bounds.center);
    }

    private void AddBoxColliderToSweepTest(Vector3 size, Vector3 center)
    {
        var boxCollider = IntersectionTestGameObject.AddComponent<BoxCollider>();

        boxCollider.size = size;
        boxCollider.center = center;

        boxCollider.isTrigger = true;
    }

    /// <summary>
    /// Multiplies the three sides of the mesh's bounding box, e.g. size (0.2, 0.1, 0.3) gives
    /// 0.006; only used to compare meshes.
    /// </summary>
    private float GetMeshArea(Mesh mesh)
    {
        var someSize = mesh.bounds.size;
        return someSize.x * someSize.y * someSize.z;
    }

    /// <summary>
    /// Runs in the physics step, so the helper colliders are moved where the physics queries in
    /// Update will read them.
    /// </summary>
    protected override void FixedUpdate()
    {
        if (!CanExecuteContext() || createdHologram == null || IntersectionTestGameObject == null)
            return;

        UpdatePositions();
    }

    private void UpdatePositions()
    {
        // Layer mask for the downward raycast, used as given.
        var outputLayer = 134221828;
        const float fixedDirectionRaycastLength = 1f;

        // Probes 1 unit straight down from the held decoration. On a miss the hologram keeps its
        // last position and only the flag is cleared.
        if (TryGetClosestHit(source.transform.position, Vector3.down, out hit, fixedDirectionRaycastLength, outputLayer))
        {
            var upOffset = srcDecorationItem.AttachPointUpwardOffset;

            // When the pivot cannot be used as the attach point, this adds the distance from the
            // hologram's pivot down to the lowest point of its bounds, so its bottom rests on the
            // surface. E.g. pivot at y 1.05 and bounds min at 1.00 adds 0.05. This gap does not
            // depend on the hologram's current height.
            if (!HasCorrectSetupForPivotBasedAttach())
            {
                var exactHologramBounds = GetHologramWorldSpaceBounds();
                upOffset += createdHologram.transform.position.y - exactHologramBounds.min.y;
            }

            raycastHitSomething = true;
            CurrentHologramPosition = hit.point + Vector3.up * upOffset + Vector3.up * Context_SetupAdditionalUpOffset;
            createdHologram.transform.position = CurrentHologramPosition;
            IntersectionTestGameObject.transform.position = CurrentHologramPosition;

            var hitPlate = hit.collider.gameObject.GetComponentInParent<Sushi.SushiPlateContainer>();

            if (hitPlate != null)
                LastHitPlate = hitPlate;
        }
        else
            raycastHitSomething = false;

        // Rotation follows the source on every step, whether or not the raycast hit.
        createdHologram.transform.rotation = source.transform.rotation;
        IntersectionTestGameObject.transform.rotation = source.transform.rotation;
    }

    /// <summary>
    /// The pivot is used only if the item asks for it and is roughly upright: a dot product above
    /// 0.5 means its up axis is less than 60° from world up.
    /// </summary>
    private bool HasCorrectSetupForPivotBasedAttach() =>
        srcDecorationItem.UsePivotAsAttachPoint && Vector3.Dot(srcDecorationItem.gameObject.transform.up, Vector3.up) > 0.5f;

    /// <summary>
    /// The first part sets the bounds and each later part is merged in. With no parts the result is
    /// the default zero-size bounds at the origin.
    /// </summary>
    private Bounds GetHologramWorldSpaceBounds()
    {
        Bounds result = default;

        for (int i = 0; i < hologramRenderingObjects.Count; i++)
        {
            var holo = hologramRenderingObjects[i];

            if(i == 0)
            {
                result = Utils.GetExactWorldSpaceBounds(holo.Item1.transform, holo.Item2);
            }
            else
            {
                result.Encapsulate(Utils.GetExactWorldSpaceBounds(holo.Item1.transform, holo.Item2));
            }
        }

        return result;
    }

    /// <summary>
    /// Only the first sweep collider is tested. A sphere around its bounds, with radius equal to
    /// the length of the extents (0.173 for extents of 0.1 on each axis), collects candidates.
    /// Triggers are ignored, so the helper's own colliders are not returned. The flag is reset
    /// before every test so an old overlap does not stick.
    /// </summary>
    private void UpdateIntersection()
    {
        Collider sweepTestCollider = SweepTestColliders[0];

        var intersections = Physics.OverlapSphere(
            sweepTestCollider.bounds.center,
            sweepTestCollider.bounds.extents.magnitude,
            Physics.AllLayers, QueryTriggerInteraction.Ignore);

        intersectionTestHitDecoration = false;

        if (intersections.Length < 1)
            return;

        foreach (var collider in intersections)
            if (IsDecorationIntersection(sweepTestCollider, collider))
            {
                intersectionTestHitDecoration = true;
                return;
            }
    }

    /// <summary>
    /// Only colliders marked as decoration instances count. ComputePenetration then confirms a real
    /// overlap of the two shapes at their current poses, which is tighter than the sphere check.
    /// </summary>
    private bool IsDecorationIntersection(Collider decorationItemCollider, Collider colliderToTest)
    {
        if (colliderToTest.GetComponent<DecorationItemColliderInstance>() == null)
            return false;

        var result = Physics.ComputePenetration(
            decorationItemCollider, decorationItemCollider.transform.position, decorationItemCollider.transform.rotation,
            colliderToTest, colliderToTest.transform.position, colliderToTest.transform.rotation,
            out var _, out var _);

        return result;
    }

    /// <summary>
    /// Shows the placement hint on every frame while the context runs, whatever the hologram's
    /// colour.
    /// </summary>
    protected override void Update()
    {
        if (!CanExecuteContext() || createdHologram == null)
            return;


        UpdateIntersection();
        SetHologramMaterial();
        Game.Input.LeftClick.ShowUIHint("place_ingredient");
    }

    /// <summary>
    /// RaycastAll returns hits in no set order, so the nearest hit is picked by hand. A hit is kept
    /// only if its surface is within 15° of horizontal and it does not belong to the held item, to
    /// the helper object or to any decoration.
    /// </summary>
    private bool TryGetClosestHit(Vector3 origin, Vector3 direction, out RaycastHit outHit, float maximumLength, LayerMask layerMask)
    {
        var method = Physics.RaycastAll(origin, direction, maximumLength, layerMask, QueryTriggerInteraction.Ignore);

        float minDistance = float.MaxValue;
        bool result = false;
        outHit = default;

        foreach (var hit in method)
        {
            var hitTransform = hit.collider.transform;
            var decorationItemColliderInstance = hit.collider.GetComponent<DecorationItemColliderInstance>();

            bool isCloser       = hit.distance < minDistance;
            bool isCorrectSpot  = Vector3.Angle(hit.normal, Vector3.up) <= PLACING_DECORATION_MAXIMUM_SURFACE_ANGLE;
            bool isNotSrcItem   = !IsInParentHierarchy(hit.collider.transform, source.transform);
            bool isNotSweepColl = !Utils.HasParent(hitTransform, IntersectionTestGameObject.transform, false);
            bool isNotDeco      = decorationItemColliderInstance == null;

            // minDistance changes only when a hit is accepted, so a closer hit that was rejected
            // never hides a farther valid one.
            if (!isCloser)
                continue;

            if (!isCorrectSpot || !isNotSrcItem || !isNotDeco || !isNotSweepColl)
                continue;

            minDistance = hit.distance;
            outHit = hit;
            result = true;
        }

        return result;
    }

    private bool IsInParentHierarchy(Transform transformToTest, Transform parentToTest) =>
        transformToTest == parentToTest || Utils.HasParent(transformToTest, parentToTest, false);

    /// <summary>
    /// Assigns the material only where it differs, to avoid setting it on every frame.
    /// </summary>
    private void SetHologramMaterial()
    {
        var material = EvaluateHologramMaterial();

        for (int i = 0; i < hologramRenderingObjects.Count; i++)
            if (hologramRenderingObjects[i].Item1.sharedMaterial != material)
                hologramRenderingObjects[i].Item1.sharedMaterial = material;
    }

    private Material EvaluateHologramMaterial()
    {
        var materialsConfiguration = Game.Configurations.Common.Materials;

        if (!IsPossibleToSetDecoration)
            return materialsConfiguration.RedHologramMaterial;

        return materialsConfiguration.GreenHologramMaterial;
    }

    /// <summary>
    /// Both helper objects are created by this strategy and destroyed here when the context
    /// completes.
    /// </summary>
    protected override void OnComplete()
    {
        base.OnComplete();
        UnityEngine.Object.Destroy(createdHologram);
        UnityEngine.Object.Destroy(IntersectionTestGameObject);
    }
}
