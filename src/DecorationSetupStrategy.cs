/*
 * Shows a red or green hologram copy of a decoration and keeps it on a nearly flat surface below
 * the source decoration, so the player can see whether the decoration can be placed there.
 * ExecuteContext must run first: it reads the config offset, builds the hologram and a separate
 * root of trigger colliders, and then sets IsInitialized. After that, FixedUpdate casts a short
 * ray straight down and moves both copies onto the hit, storing the result in hit and
 * raycastHitSomething. Update checks the trigger copy for overlaps with placed decorations, and
 * IsPossibleToSetDecoration combines both checks to pick the hologram material. OnComplete
 * destroys both helper roots.
 */
using UnityEngine;
using LanleTix;
using System.Linq;
using System.Collections.Generic;
using System;
using Baking;

public class DecorationSetupStrategy : BaseContextStrategy
{
    /// <summary>
    /// The placement point last computed: the ray hit lifted by the attach offset and the config
    /// offset. It keeps its old value on frames where the ray finds no valid surface.
    /// </summary>
    public Vector3 CurrentHologramPosition { get; private set; }
    /// <summary>
    /// Written only when the hit collider has a Cake in its parents. It is not cleared when the ray
    /// misses or lands on something that is not a cake.
    /// </summary>
    public Cake LastHittedCake { get; private set; }
    private GameObject createdHologram;
    /// <summary>
    /// One renderer and filter pair per hologram child, used both to swap materials and to measure
    /// the hologram's world bounds.
    /// </summary>
    private List<Tuple<MeshRenderer, MeshFilter>> hologramRenderingObjects;
    private GameObject source;
    /// <summary>
    /// Written by TryGetColsestHit each physics step. It only holds a real hit while
    /// raycastHitSomething is true.
    /// </summary>
    private RaycastHit hit;
    private IDecorationItem srcDecorationItem;

    private bool raycastHitSomething = false;
    private bool intersectionTestHitDecoration = false;
    /// <summary>
    /// Largest allowed angle, in degrees, between a surface normal and world up for a ray hit to
    /// count as a surface.
    /// </summary>
    private const float  PLACING_DECORATION_MAXIMUM_SURFACE_ANGLE = 15f;

    // Settings from the config file
    private float Context_SetupAdditionalUpOffset { get; set; }

    /// <summary>
    /// Root holding trigger colliders shaped like the decoration. It follows the hologram's
    /// position and rotation so the overlap test matches what is shown.
    /// </summary>
    private GameObject IntersectionTestGameObject { get; set; }
    /// <summary>
    /// Every collider under IntersectionTestGameObject, including any on the root itself.
    /// UpdateIntersection tests only the first entry.
    /// </summary>
    private List<Collider> SweepTestColliders { get; set; }

    /// <summary>
    /// Placement is allowed only when the last downward ray found a surface, that surface's
    /// collider carries an IDecorationMask, and the last overlap test found no other decoration
    /// item.
    /// </summary>
    public bool IsPossibleToSetDecoration
    {
        get
        {
            if (!raycastHitSomething)
                return false;

            // Reading hit here is valid because raycastHitSomething only becomes true in the same
            // step that writes hit.
            var decorationMask  = hit.collider.GetComponent<IDecorationMask>(); 
            return !intersectionTestHitDecoration && decorationMask != null;
        }
    }
    

    /// <summary>
    /// The order matters: the collider list must exist before PrepareSweepTestGameObject fills it.
    /// IsInitialized is set only after both helper objects exist, so the update guards cannot run
    /// on a half-built setup.
    /// </summary>
    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData, ContextStrategies strategy, Action callback)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        // setup configuration based data
        Context_SetupAdditionalUpOffset = GetFloatPropertyValue(strategy, "Context_SetupAdditionalUpOffset");

        // setup default values

        SweepTestColliders = new List<Collider>();
        // Cached because UpdatePositions reads the attach offset and the pivot flag on every
        // physics step.
        srcDecorationItem = SrcData.gameObject.GetComponent<IDecorationItem>();

        // setup other things
        source = srcData.transform.gameObject;

        // Both copies start at the source's pose; UpdatePositions moves them from then on.
        AddHologram(source);
        PrepareSweepTestGameObject(source);

        IsInitialized = true;
        
        callback?.Invoke();
    
        return this;
    }


    #region hologram_logic

    /// <summary>
    /// Creates an empty root at the decoration's world pose and adds one red child per MeshRenderer
    /// found in the decoration. The root uses lossyScale because it has no parent, so its world
    /// size matches the decoration's.
    /// </summary>
    void AddHologram(GameObject decoration)
    {
        var cachedMeshefOfDecoration = new List<MeshRenderer>();
        cachedMeshefOfDecoration.AddRange(decoration.GetComponentsInChildren<MeshRenderer>().ToList());

        hologramRenderingObjects = new List<Tuple<MeshRenderer, MeshFilter>>();
        
        GameObject createdHologramObject = new GameObject(this.GetType().Name + "_Hologram");
        createdHologram = createdHologramObject;
        createdHologram.transform.position = decoration.transform.position;
        createdHologram.transform.rotation = decoration.transform.rotation;
        createdHologram.transform.localScale = decoration.transform.lossyScale;

        cachedMeshefOfDecoration.ForEach((render) => {
            GenerateHologramBasedOnRenderer(render, createdHologramObject);
        });
    }

    /// <summary>
    /// Each child shares the template's mesh asset through sharedMesh and copies its world pose, so
    /// every renderer needs a MeshFilter on the same object. Its pose is set before SetParent, and
    /// SetParent's default keeps the world pose.
    /// </summary>
    void GenerateHologramBasedOnRenderer(MeshRenderer template, GameObject parent)
    {
        GameObject gameObject = new GameObject();
        var meshRenderer = gameObject.AddComponent<MeshRenderer>();
        meshRenderer.material = Game.Configurations.Common.Materials.RedHologramMaterial;

        var meshFilter = meshRenderer.gameObject.AddComponent<MeshFilter>();
        meshFilter.sharedMesh = template.GetComponent<MeshFilter>().sharedMesh;
        gameObject.transform.position = template.transform.position;
        gameObject.transform.rotation = template.transform.rotation;
        gameObject.transform.localScale = template.transform.lossyScale;
        gameObject.transform.SetParent(parent.transform);

        hologramRenderingObjects.Add(new Tuple<MeshRenderer, MeshFilter>(meshRenderer, meshFilter));
    }


    #endregion

    #region common_collider_logic

    /// <summary>
    /// Picks the collider shape in priority order: colliders from a CollisionPredictionController,
    /// then a configured custom box, and otherwise a box taken from the largest mesh's bounds. The
    /// resulting colliders are then collected and the whole test tree is moved to the
    /// "PredictCollision" layer.
    /// </summary>
    void PrepareSweepTestGameObject(GameObject decoration)
    {
        CreateSweepTestRigidbody(decoration);

        CollisionPredictionController collisionPredictionController = decoration.GetComponentInChildren<CollisionPredictionController>();
        CustomDecorationItemSettings customDecorationItemSettings = decoration.GetComponent<CustomDecorationItemSettings>();

        if (collisionPredictionController != null)
        {
            collisionPredictionController.CollectColliders();
            InsertCollidersToSweepTest<Collider>(collisionPredictionController.PredictionColliders);
        }
        else if (customDecorationItemSettings != null && customDecorationItemSettings.UseBoxColliderInsteadMeshCollider)
        {
            AddBoxColliderToSweepTest(customDecorationItemSettings.CustomBoxSize, customDecorationItemSettings.CustomBoxPivot);
        }
        else
        {
            InsertCalculatedBoxColliderToSweepTest(decoration);
        }

        // Collected after whichever branch ran. GetComponentsInChildren also returns the box
        // colliders added directly on the root.
        foreach(var collider in IntersectionTestGameObject.GetComponentsInChildren<Collider>())
        {
            SweepTestColliders.Add(collider);
        }

        IntersectionTestGameObject.SetLayerRecursive(LayerMask.NameToLayer("PredictCollision"));
    }

    void CreateSweepTestRigidbody(GameObject decoration)
    {
        IntersectionTestGameObject = new GameObject(this.GetType().Name + "_IntersectionTest");
        IntersectionTestGameObject.transform.position = decoration.transform.position;
        IntersectionTestGameObject.transform.rotation = decoration.transform.rotation;
        IntersectionTestGameObject.transform.localScale = decoration.transform.localScale;
    }

    /// <summary>
    /// For each source collider, adds a child at the collider's world pose with the same concrete
    /// collider type. It copies the shape settings for mesh, box, sphere and capsule colliders, and
    /// every copy becomes a trigger.
    /// </summary>
    void InsertCollidersToSweepTest<T>(List<T> sourceColliders) where T : Collider
    {
        foreach(var sourceCollider in sourceColliders)
        {
            var gameObject = new GameObject();

            gameObject.transform.SetParent(IntersectionTestGameObject.transform);
            gameObject.transform.position = sourceCollider.transform.position;
            gameObject.transform.rotation = sourceCollider.transform.rotation;
            gameObject.transform.localScale = sourceCollider.transform.localScale;

            // AddComponent with the runtime type makes the copy the same concrete collider class
            // as its source, which the casts below rely on.
            Component collider = gameObject.AddComponent(sourceCollider.GetType());

            MeshCollider mesh = sourceCollider as MeshCollider;
            if (mesh != null)
            {
                MeshCollider meshCollider = collider as MeshCollider;
                if (meshCollider != null)
                {
                    meshCollider.sharedMesh = mesh.sharedMesh;
                    // Unity accepts a MeshCollider as a trigger only when it is convex.
                    meshCollider.convex = true;
                }
            }

            BoxCollider box = sourceCollider as BoxCollider;
            if (box != null)
            {
                ((BoxCollider)collider).size = box.size;
                ((BoxCollider)collider).center = box.center;
            }

            SphereCollider sphere = sourceCollider as SphereCollider;
            if (sphere != null)
            {
                ((SphereCollider)collider).radius = sphere.radius;
                ((SphereCollider)collider).center = sphere.center;
            }

            CapsuleCollider capsule = sourceCollider as CapsuleCollider;
            if (capsule != null)
            {
                ((CapsuleCollider)collider).radius = capsule.radius;
                ((CapsuleCollider)collider).height = capsule.height;
                ((CapsuleCollider)collider).direction = capsule.direction;
                ((CapsuleCollider)collider).center = capsule.center;
            }

            Collider colliderAsCollider = (Collider) collider;
            colliderAsCollider.isTrigger = true;
        
        }
    }
    
    /// <summary>
    /// Uses the mesh whose bounding box has the largest volume. For example, a 0.1×0.2×0.3 box
    /// (0.006) wins over a 0.5×0.01×0.5 box (0.0025). Its bounds become one trigger box on the
    /// root.
    /// </summary>
    void InsertCalculatedBoxColliderToSweepTest(GameObject decoration)
    {
        MeshFilter[] meshFilters = decoration.GetComponentsInChildren<MeshFilter>();
        Mesh chosenMesh = null;

        foreach(var meshFilter in meshFilters)
        {
            if(chosenMesh == null || GetMeshArea(meshFilter.sharedMesh) > GetMeshArea(chosenMesh))
            {
                chosenMesh = meshFilter.sharedMesh;
            }
        }
        
        AddBoxColliderToSweepTest(chosenMesh.bounds.size, chosenMesh.bounds.center);

    }

    void AddBoxColliderToSweepTest(Vector3 size, Vector3 center)
    {
        var boxCollider = IntersectionTestGameObject.AddComponent<BoxCollider>();
        boxCollider.size = size;
        boxCollider.center = center;
        boxCollider.isTrigger = true;
    }

    /// <summary>
    /// Returns the volume of the mesh's local bounding box, not its surface area.
    /// </summary>
    float GetMeshArea(Mesh mesh)
    {
        var size = mesh.bounds.size;

        return size.x * size.y * size.z;
    }

    #endregion
    /// <summary>
    /// Positioning runs on the physics step and waits until both helper roots exist.
    /// </summary>
    protected override void FixedUpdate()
    {
        if (!CanExecuteContext())
            return;

        if (createdHologram == null || IntersectionTestGameObject == null)
            return;

        UpdatePositions();
    }

    #region update_positioning_logic

    /// <summary>
    /// Casts a ray 1 unit straight down from the source's position. On a valid hit, it places both
    /// copies above the hit point, and it copies the source's rotation on every step, hit or miss.
    /// </summary>
    void UpdatePositions()
    {
        const int LayersForDecorationSetupRaycast = 134218756;

        // raycast from source origin down to fetch solid surface
        if (TryGetColsestHit(source.transform.position, -Vector3.up, out hit, 1f, LayersForDecorationSetupRaycast))
        {
            var attachOffset = srcDecorationItem.AttachPointUpwardOffset;

            var hologramHasCorrectSetup = HasCorrectSetupForPivotBasedAttach();
            if (!hologramHasCorrectSetup)
            {
                var wordlSpaceBounds = GetHologramWorldSpaceBounds();
                // When pivot attach cannot be used, the offset also adds the gap between the root
                // and the lowest point of the hologram. For example, with the root at y 1.00 and
                // bounds min y 0.95, the offset grows by 0.05, so the bottom rests on the surface.
                attachOffset += createdHologram.transform.position.y - wordlSpaceBounds.min.y;
            }

            raycastHitSomething = true;
            // Example: a hit at y 0.8 with attachOffset 0.05 and a config offset of 0.01 gives y
            // 0.86.
            CurrentHologramPosition = hit.point + Vector3.up * attachOffset + Vector3.up * Context_SetupAdditionalUpOffset;

            createdHologram.transform.position = CurrentHologramPosition;
            IntersectionTestGameObject.transform.position = CurrentHologramPosition;

            Cake cake = hit.collider.gameObject.GetComponentInParent<Cake>();
            if (cake != null)
            {
                // The hit collider may belong to one part of a larger cake; PhysicsComponent maps
                // the collider to that specific Cake.
                LastHittedCake = cake.PhysicsComponent.GetCakeByCollider(hit.collider);
            }
        }
        else
        {
            raycastHitSomething = false;
        }
        
        
        // On a miss the position stays at the last placement, but the rotation still follows the
        // source.
        createdHologram.transform.rotation = source.transform.rotation;
        IntersectionTestGameObject.transform.rotation = source.transform.rotation;
    }

    /// <summary>
    /// The pivot counts as the attach point only when the item's flag is set and its up axis is
    /// within 60 degrees of world up, because a dot product above 0.5 means the cosine of the angle
    /// is above 0.5.
    /// </summary>
    bool HasCorrectSetupForPivotBasedAttach()
    {
        bool isDecorationPivotUsed = srcDecorationItem.UsePivotAsAttachPoint;

        return isDecorationPivotUsed && Vector3.Dot(srcDecorationItem.gameObject.transform.up, Vector3.up) > 0.5f;
    }

    /// <summary>
    /// Combines the exact world bounds of every hologram mesh. The first mesh seeds the result so
    /// that the default bounds at the origin are not merged in. With no meshes, it returns
    /// zero-size bounds at the origin.
    /// </summary>
    Bounds GetHologramWorldSpaceBounds()
    {
        Bounds boundsToReturn = new Bounds();

        for (int i = 0; i < hologramRenderingObjects.Count; i++)
        {
            var element = hologramRenderingObjects[i];
            if (i == 0)
            {
                // set default value
                boundsToReturn = element.Item2.transform.GetExactWorldSpaceBounds(element.Item2.sharedMesh);
            }
            else
            {
                boundsToReturn.Encapsulate(element.Item2.transform.GetExactWorldSpaceBounds(element.Item2.sharedMesh));
            }
        }

        return boundsToReturn;
    }

    /// <summary>
    /// A broad check finds candidates inside a sphere around the first test collider, with a radius
    /// equal to half its bounds diagonal, on all layers and including triggers. Each candidate then
    /// gets an exact check. The flag is reset before every test, so one frame with no overlap
    /// clears it.
    /// </summary>
    void UpdateIntersection()
    {
        Collider decoItemCollider = SweepTestColliders[0];
        Collider[] collidersHitted = Physics.OverlapSphere(decoItemCollider.bounds.center, decoItemCollider.bounds.extents.magnitude, -1 , QueryTriggerInteraction.Collide);
        intersectionTestHitDecoration = false;

        if (collidersHitted.Length < 1)
            return;

        foreach (var colliderToTest in collidersHitted)
        {
            if (IsDecorationIntersection(decoItemCollider, colliderToTest))
            {
                intersectionTestHitDecoration = true;
                return;
            }
        }
    }

    /// <summary>
    /// Only colliders that carry a DecorationItemColliderInstance count. ComputePenetration returns
    /// true when the two shapes overlap at their current poses.
    /// </summary>
    bool IsDecorationIntersection(Collider decorationItemCollider, Collider colliderToTest)
    {
        var decorationItemInstanceComponent = colliderToTest.GetComponent<DecorationItemColliderInstance>();

        if (decorationItemInstanceComponent == null)
            return false;

        Vector3 direction;
        float distance;

        return Physics.ComputePenetration(
            decorationItemCollider, decorationItemCollider.transform.position,
            decorationItemCollider.transform.rotation, colliderToTest,
            colliderToTest.transform.position,
            colliderToTest.transform.rotation,
            out direction, out distance);
    }

    #endregion

    /// <summary>
    /// Runs every frame once the hologram exists: it first refreshes the overlap flag, then picks
    /// the material from the result.
    /// </summary>
    protected override void Update()
    {
        if (!CanExecuteContext())
            return;

        if(createdHologram == null)
            return;

        UpdateIntersection();
        SetHologramMaterial();
    }

    #region raycast_logic

    /// <summary>
    /// Gathers every hit along the ray, triggers included, and keeps the nearest one that passes
    /// every filter. A hit passes when its normal is within the angle limit, it is not part of the
    /// source, it is not under the test-collider root, and it is not a placed decoration item. With
    /// no passing hit, it returns false and a default hit.
    /// </summary>
    bool TryGetColsestHit(Vector3 origin, Vector3 direction, out RaycastHit outHit, float maximumLength, LayerMask layerMask)
    {
        float colsestDistance = float.MaxValue;
        bool rayHitSomething = false;
        outHit = new RaycastHit();

        RaycastHit[] rayHits = Physics.RaycastAll(origin , direction, maximumLength, layerMask, QueryTriggerInteraction.Collide);

        foreach (var rayHit in rayHits)
        {
            var distance = rayHit.distance;
            var transformToTest = rayHit.collider.transform;
            var decorationItemInstanceComponent = rayHit.collider.GetComponent<DecorationItemColliderInstance>();

            bool findClosestHit = distance < colsestDistance;
            bool doesHitFitAngleLimit = Vector3.Angle(rayHit.normal, Vector3.up) <= PLACING_DECORATION_MAXIMUM_SURFACE_ANGLE;
            bool isPartOfHeirarchy = IsInParentHierarchy(rayHit.collider.transform, source.transform);
            // The test copy sits at the placement point below the source, so the ray would
            // otherwise hit it.
            bool hologramsIntersectionTest = transformToTest.HasParent(IntersectionTestGameObject.transform);
            bool hasParentOfDecoItemInstance = decorationItemInstanceComponent != null;

            if (findClosestHit && doesHitFitAngleLimit && !isPartOfHeirarchy && !hasParentOfDecoItemInstance && !hologramsIntersectionTest)
            {  
                colsestDistance = distance;
                outHit = rayHit;
                rayHitSomething = true;
            }
        }

        return rayHitSomething;
        
    }

    /// <summary>
    /// True for the parent itself as well as for any of its descendants.
    /// </summary>
    bool IsInParentHierarchy(Transform transformToTest, Transform parentToTest)
    {
        return transformToTest == parentToTest || transformToTest.HasParent(parentToTest);
    }

    #endregion

    #region hologram_material_logic

    void SetHologramMaterial()
    {
        var material = EvaluateHologramMaterial();

        // Assigning sharedMaterial only on change avoids churning material instances. Reading
        // .sharedMaterial makes no instance per renderer.
        for(int i = 0; i < hologramRenderingObjects.Count; i++)
        {
            if (hologramRenderingObjects[i].Item1.sharedMaterial != material)
            {
                hologramRenderingObjects[i].Item1.sharedMaterial = material;
            }
        }
    }

    /// <summary>
    /// Red when placement is not possible, green otherwise. Both materials come from the shared
    /// configuration, so every renderer uses the same asset.
    /// </summary>
    Material EvaluateHologramMaterial()
    {
        var matList = Game.Configurations.Common.Materials;

        if(!IsPossibleToSetDecoration)
        {
            return matList.RedHologramMaterial;
        }
        else
        {
            return matList.GreenHologramMaterial;
        }
    }

    #endregion

    /// <summary>
    /// Destroying the two roots also removes all their children; the source decoration is left as
    /// it is.
    /// </summary>
    protected override void OnComplete()
    {
        base.OnComplete();
        GameObject.Destroy(createdHologram);
        GameObject.Destroy(IntersectionTestGameObject);
    }
}
