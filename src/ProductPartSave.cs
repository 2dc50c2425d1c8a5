/*
 * Saves and rebuilds one product part. Set copies stats, thermal-area transforms, skewer
 * membership, bone poses and serialized meshes from a live ProductPart, and AfterLoadMovable
 * instantiates the part's prefab and reapplies them. Meshes travel in a separate binary payload
 * that DeserializeBinary fills from a dictionary keyed by movableId, so it must have run for
 * meshes to come back. A sliced part takes a heavier path that swaps skinned, jointed rendering
 * for a plain mesh and clones its thermal areas, while an unsliced part only repositions the
 * prefab's existing areas. HandleAfterLoadAll runs after every pack has loaded and hands the
 * rebuilt part to its skewer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

public class ProductPartSave : MovableSave, ILoadActionsHandler
{
    /// <summary>
    /// Holds the mesh and collider-mesh bytes written by MeshSerializer. meshCollider is filled
    /// only for a part that has been cut.
    /// </summary>
    [System.Serializable]
    public class ProductPartBinarySave : BinarySave 
    {
        public byte[] mesh;

        public byte[] meshCollider;
    }


    public ProductPartStats stats;

    /// <summary>
    /// Holds the cut count copied from the Sliceable. Zero means the part was never cut, and it
    /// selects the lighter load path.
    /// </summary>
    public int sliceCount;

    [System.Serializable]
    public class ThermalAreaCheckerSave
    {
        public int id;
        public Vector3 localPosition;
        public Vector3 localScale;
        public Quaternion localRotation;
    }
    /// <summary>
    /// Stays null when the part had no thermal area checkers, which AfterLoadMovable treats as
    /// nothing to restore.
    /// </summary>
    public List<ThermalAreaCheckerSave> thermalAreas;

    public List<ProductPartStats> virtualProducts;

    [System.Serializable]
    public class ProductBoneTransformSave
    {
        public string name;
        public Vector3 position;
        public Quaternion rotation;
    }
    /// <summary>
    /// Holds world-space poses of the hand bones, which are matched back by transform name on load.
    /// It is null when the list held at most one transform.
    /// </summary>
    public List<ProductBoneTransformSave> bones;

    public int attachedCakeGlobalID;

    /// <summary>
    /// int.MinValue marks a part that is not on a skewer, and HandleAfterLoadAll also treats 0 as
    /// none.
    /// </summary>
    public int OwnerSkewerID;
    public int IndexOnSkewer;

    /// <summary>
    /// Keeps the instance built by AfterLoadMovable so that HandleAfterLoadAll can attach it to a
    /// skewer later.
    /// </summary>
    private ProductPart createdProductPart;

    /// <summary>
    /// base.Set runs first so the common movable fields are filled before the product-specific
    /// ones.
    /// </summary>
    public override MovableSave Set(IMovable movable)
    {
        base.Set(movable);
        ProductPart pp = (ProductPart)movable;

        stats = pp.stats;

        virtualProducts = pp.virtualProductPartStats;
        attachedCakeGlobalID = pp.AttachedMovableGlobalID;

        if (pp.thermalAreaCheckers != null && pp.thermalAreaCheckers.Count > 0)
        {
            thermalAreas = new List<ThermalAreaCheckerSave>();
            foreach (var area in pp.thermalAreaCheckers)
            {
                ThermalAreaCheckerSave s = new ThermalAreaCheckerSave();
                s.id = area.id;
                s.localPosition = area.transform.localPosition;
                s.localRotation = area.transform.localRotation;
                s.localScale = area.transform.localScale;
                thermalAreas.Add(s);
            }
        }

        // IndexOnSkewer keeps the part's slot in the skewer's order so it can be re-added at the
        // same place. It is left untouched when there is no skewer.
        if (pp.OwnerSkewer != null)
        {
            OwnerSkewerID = pp.OwnerSkewer.GlobalId;
            IndexOnSkewer = pp.OwnerSkewer.GetMyIndex(pp);
        }
        else
        {
            OwnerSkewerID = int.MinValue;
        }

        // BINARY
        ProductPartBinarySave bin = new ProductPartBinarySave();

        // The collider mesh is saved only once the part has been cut, because the uncut load path
        // keeps the prefab's own collider.
        if
            (
                pp.Sliceable != null
                &&
                pp.Sliceable.CutCount > 0
            )
        {
            sliceCount = pp.Sliceable.CutCount;

            MeshCollider mc = pp.GetComponent<MeshCollider>();
            bin.meshCollider =
            MeshSerializer.WriteMesh
                (
                    mc.sharedMesh
                );
        }
        else
        {
            sliceCount = 0;
        }

        if (pp.PartMesh != null)
        {
            bin.mesh =
                MeshSerializer.WriteMesh
                    (
                        pp.PartMesh
                    );
        }

        binarySave = bin;

        // Bones are saved only when the list holds more than one transform. The part's own
        // transform is skipped because its pose is already in position and rotation.
        if(pp.NullParentWhenInHand.Count > 1)
        {
            bones = new List<ProductBoneTransformSave>();
            foreach (var bone in pp.NullParentWhenInHand)
            {
                if(bone != pp.transform)
                {
                    ProductBoneTransformSave boneSave = new ProductBoneTransformSave();
                    boneSave.name = bone.name;
                    boneSave.position = bone.position;
                    boneSave.rotation = bone.rotation;

                    bones.Add(boneSave);
                }
            }
        }

        return this;
    }

    public override IMovable AfterLoadMovable()
    {
        // The prefab is looked up by assetId in the parts bundle. A missing asset logs an error
        // and yields null, so the part is dropped from the load.
        GameObject prefab = Game.AssetBundles.LoadAsset<GameObject>(AssetBundleType.PARTS, assetId.ToString());

        if (prefab == null)
        {
            Debug.LogError("LOAD: Missing ProductPart " + movableId + " " + assetId);
            return null;
        }

        GameObject product = GameObject.Instantiate(prefab);
        createdProductPart = product.GetComponent<ProductPart>();
        createdProductPart.transform.position = position;
        createdProductPart.transform.rotation = rotation;
        createdProductPart.transform.localScale = scale;

        createdProductPart.stats = stats;
        // A null saved list is replaced by an empty one so later code can add to it.
        createdProductPart.virtualProductPartStats = virtualProducts;
        if (createdProductPart.virtualProductPartStats == null)
        {
            createdProductPart.virtualProductPartStats = new List<ProductPartStats>();
        }

        // The mesh filter comes from myRenderer's object when there is one, otherwise from the
        // part itself. It may be null for a skinned part.
        MeshFilter meshFilter =
            createdProductPart.myRenderer != null
            ?
            createdProductPart.myRenderer.GetComponent<MeshFilter>()
            :
            createdProductPart.GetComponent<MeshFilter>();

        SkinnedMeshRenderer skinnedMeshRenderer =
            createdProductPart.myRenderer as SkinnedMeshRenderer;

        // On the sliced path, the prefab's skinned, jointed setup is replaced with a plain
        // MeshFilter and MeshRenderer, plus a collider built from the saved collider bytes.
        if
            (
                sliceCount > 0
            )
        {
            createdProductPart.Sliceable.CutCount = sliceCount;

            // A renderer pair is added on the root and borrows myRenderer's material, so
            // myRenderer must be non-null here.
            if (meshFilter == null)
            {
                meshFilter = createdProductPart.gameObject.AddComponent<MeshFilter>();

                MeshRenderer mr =
                     createdProductPart.gameObject.AddComponent<MeshRenderer>();
                mr.sharedMaterial = createdProductPart.myRenderer.sharedMaterial;
            }

            MeshCollider mc = createdProductPart.GetComponent<MeshCollider>();
            if (mc == null)
            {
                mc = createdProductPart.gameObject.AddComponent<MeshCollider>();
                // Convex is set only on a newly added collider. An existing collider keeps its
                // prefab setting.
                mc.convex = true;
            }
            mc.sharedMesh = MeshSerializer.ReadMesh(((ProductPartBinarySave)binarySave).meshCollider);

            List<ThermalAreaChecker> tempAreas = new List<ThermalAreaChecker>();
            if (thermalAreas != null)
            {
                // Each saved area is cloned from the prefab's first thermal area checker, so a
                // saved list requires the prefab to have at least one checker. The clones are
                // parented and placed only after the rig is torn down below.
                GameObject areaPrefab = createdProductPart.thermalAreaCheckers[0].gameObject;
                for (int i = 0; i < thermalAreas.Count; i++)
                {
                    tempAreas.Add(GameObject.Instantiate(areaPrefab).GetComponent<ThermalAreaChecker>());
                }
            }

            try
            {
                if (createdProductPart.JointCorrection != null)
                {
                    // Joint bones and every skinned renderer are collected first and destroyed
                    // together, and skinned renderers are removed from the physics controller's
                    // list. A copy of that list is iterated so that removal during the loop is
                    // allowed.
                    List<GameObject> toDestroy = new List<GameObject>();
                    foreach (var bone in createdProductPart.JointCorrection.Bones)
                    {
                        toDestroy.Add(bone.gameObject);
                    }

                    foreach (var renderer in new List<Renderer>(createdProductPart.PhysicsController.Renderers))
                    {
                        if (renderer is SkinnedMeshRenderer)
                        {
                            toDestroy.Add(renderer.gameObject);
                            createdProductPart.PhysicsController.Renderers.Remove(renderer);
                        }
                    }

                    // DestroyImmediate removes the objects within this call, so the null pruning
                    // of colliders and hand transforms below already sees them gone.
                    toDestroy.ForEach(d => { GameObject.DestroyImmediate(d); });

                    if (createdProductPart != null)
                    {
                        if (createdProductPart.JointCorrection != null)
                        {
                            GameObject.DestroyImmediate(createdProductPart.JointCorrection);
                        }

                        UpdateTransform updateTransform = createdProductPart.GetComponent<UpdateTransform>();
                        if (updateTransform != null)
                        {
                            GameObject.DestroyImmediate(updateTransform);
                        }
                        // The MeshRenderer added above, if any, takes the place of the removed
                        // skinned renderers in the physics controller.
                        MeshRenderer newMR = createdProductPart.GetComponent<MeshRenderer>();
                        if (newMR != null)
                        {
                            createdProductPart.PhysicsController.Renderers.Add(newMR);
                        }
                    }
                    else
                    {
                        Debug.LogError("Problem with bone save. Probably jointcorrections is attached to product without bone. Product id: " + assetId);
                        return null;
                    }
                }
            }
            catch
            {
                // Any exception while tearing down the rig is logged, and loading continues with
                // whatever was already removed.
                Debug.LogError("Problem with destroying " + createdProductPart.name);
            }
            

            // Clones are matched to saved entries by index. Each clone gets a fresh area from
            // thermalGoodness.CreateArea(false) rather than a reloaded one.
            for (int i = 0; i < tempAreas.Count; i++)
            {
                var a = tempAreas[i];
                a.transform.SetParent(createdProductPart.transform);
                a.transform.localPosition = thermalAreas[i].localPosition;
                a.transform.localRotation = thermalAreas[i].localRotation;
                a.transform.localScale = thermalAreas[i].localScale;

                a.Init
                    (
                        createdProductPart.stats.thermalGoodness.CreateArea(false),
                        createdProductPart
                    );
            }

            // The prefab's original checkers are dropped from the list and replaced with the
            // clones.
            createdProductPart.thermalAreaCheckers.Clear();
            createdProductPart.thermalAreaCheckers.AddRange(tempAreas);

            // Area colliders are registered with the physics controller. Nulls left by destroyed
            // objects are then removed, and duplicates are collapsed with Distinct.
            foreach (var area in createdProductPart.thermalAreaCheckers)
            {
                createdProductPart.PhysicsController.colliders.Add(area.GetComponent<Collider>());
            }


            createdProductPart.PhysicsController.colliders.RemoveAll(c => c == null);
            createdProductPart.PhysicsController.colliders =
                createdProductPart.PhysicsController.colliders.Distinct().ToList();


            // Bones destroyed above compare equal to null in Unity and are pruned here, so the
            // bone-restore loop below skips them.
            createdProductPart.NullParentWhenInHand.RemoveAll(t => t == null);
        }
        else
        {
            // On the unsliced path, ids are assigned to the prefab's own checkers and each saved
            // entry is matched by id. A match gets its transform back and its area reloaded, and
            // an unmatched id still reloads its area data through LoadArea(int).
            if (thermalAreas != null)
            {
                createdProductPart.AssignThermalAreaCheckersIds();
                for (int i = 0; i < thermalAreas.Count; i++)
                {
                    ThermalAreaChecker area =
                        createdProductPart.thermalAreaCheckers.FirstOrDefault(d => d.id == thermalAreas[i].id);
                    if (area != null)
                    {
                        area.transform.localPosition = thermalAreas[i].localPosition;
                        area.transform.localScale = thermalAreas[i].localScale;
                        area.transform.localRotation = thermalAreas[i].localRotation;
                        createdProductPart.stats.thermalGoodness.LoadArea(area);
                    }
                    else
                    {
                        createdProductPart.stats.thermalGoodness.LoadArea(thermalAreas[i].id);
                    }
                }
            }
        }

        // Sets the owner on every checker, cloned or original, on both paths.
        for (int i = 0; i < createdProductPart.thermalAreaCheckers.Count; i++)
        {
            createdProductPart.thermalAreaCheckers[i].owner = createdProductPart;
        }

        // When a mesh filter exists it takes the saved mesh directly, and only a part without one
        // falls back to its skinned renderer. For a sliced part the filter always exists by this
        // point.
        if (meshFilter != null)
        {
            ProductPartBinarySave bin = binarySave as ProductPartBinarySave;

            if (bin?.mesh != null)
            {
                meshFilter.sharedMesh = MeshSerializer.ReadMesh(bin.mesh);
            }
        }
        else if (skinnedMeshRenderer != null)
        {
            SetSkinnedMeshRendererFromSave(ref skinnedMeshRenderer);
        }

        createdProductPart.createMeshInstance = false;

        createdProductPart.PhysicsController.SetupPredictingCollisions();

        // A contains trigger is created only for a part that has been cut.
        if (sliceCount > 0)
        {
            createdProductPart.PhysicsController.CreateContainsTrigger();
        }

        MovableBackup.AddBackup(createdProductPart.gameObject);
        
        // Saved bone poses are restored by name in world space. Each non-root bone, even one
        // without a saved pose, is then detached from the product three frames later, after
        // MovableBackup.AddBackup has already run on the part.
        if(bones != null)
        {
            foreach (var bone in createdProductPart.NullParentWhenInHand)
            {
                if(bone != createdProductPart.transform)
                {
                    ProductBoneTransformSave save = bones.Find((ProductBoneTransformSave value) => { return value.name == bone.name; });
                    if (save != null)
                    {
                        bone.position = save.position;
                        bone.rotation = save.rotation;
                    }
                    createdProductPart.StartCoroutine(DelayForMovableBackup(bone));
                }
            }
        }
        

        createdProductPart.UpdateBounds();

        return createdProductPart;
    }

    /// <summary>
    /// Copies saved vertices, uv2 and colours into a copy of the renderer's mesh when the vertex
    /// counts agree. When they differ, every vertex gets uv2 (0,0) and colour (1,0,0,0) instead.
    /// The temporary decoded mesh is destroyed once its data has been copied.
    /// </summary>
    void SetSkinnedMeshRendererFromSave(ref SkinnedMeshRenderer skinnedMeshRenderer)
    {
        ProductPartBinarySave bin = binarySave as ProductPartBinarySave;

        if (bin?.mesh == null)
        {
            return;
        }

        if (!bin.IsNull())
        {
            Mesh savedMesh = MeshSerializer.ReadMesh(bin.mesh);
            Mesh currentMesh = GameObject.Instantiate(skinnedMeshRenderer.sharedMesh);
            if (currentMesh.vertexCount != savedMesh.vertexCount)
            {
                Vector2 uv2Value = new Vector2(0,0);
                Color colorValue = new Color(1, 0, 0, 0);
                var savedUV2 = new Vector2[currentMesh.vertexCount];
                var savedColors = new Color[currentMesh.vertexCount];
                for (int i = 0; i < currentMesh.vertexCount; i++)
                {
                    savedUV2[i] = uv2Value;
                    savedColors[i] = colorValue;
                }
                currentMesh.uv2 = savedUV2;
                currentMesh.colors = savedColors;
            }
            else
            {
                currentMesh.vertices = savedMesh.vertices;
                currentMesh.uv2 = savedMesh.uv2;
                currentMesh.colors = savedMesh.colors;
            }
            skinnedMeshRenderer.sharedMesh = currentMesh;

            Object.Destroy(savedMesh);
        }
    }

    /// <summary>
    /// Looks up this part's bytes by movableId. When the key is absent, binarySave keeps whatever
    /// it already held.
    /// </summary>
    public override void DeserializeBinary(Dictionary<int, byte[]> data)
    {
        byte[] binStream = null;

        if(data.TryGetValue(movableId, out binStream) == true)
        {
            binarySave = LanleTix.Utils.ByteArrayToObject<ProductPartBinarySave>(binStream);
        }
    }

    /// <summary>
    /// Waits three frames before unparenting the bone, so the bone follows the product until then.
    /// </summary>
    System.Collections.IEnumerator DelayForMovableBackup(Transform t)
    {
        yield return null;
        yield return null;
        yield return null;
        t.SetParent(null);
    }

    /// <summary>
    /// Runs after every pack's AfterLoad, so the skewer exists by now and the part is queued on it
    /// at IndexOnSkewer. Ids 0 and int.MinValue mean no skewer, and a missing tool or one that is
    /// not a Skewer logs an error.
    /// </summary>
    public void HandleAfterLoadAll()
    {
        if(createdProductPart != null && OwnerSkewerID !=0 && OwnerSkewerID != int.MinValue)
        {
            MovableTool t = Game.KitchenServices.Tools.GetMovableTool(OwnerSkewerID);
            if(t != null)
            {
                if (t is Skewer)
                {
                    Skewer skewer = t as Skewer;
                    skewer.AddToLoadQueue(createdProductPart, IndexOnSkewer);
                    return;
                }
            }
            Debug.LogError("LOAD: Missing MovableSpawnPoint " + movableId + " " + spawnPointId);
        }
    }
}
