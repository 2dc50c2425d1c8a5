/*
 * Prepares the sushi cutting context by computing a camera viewpoint, the world positions of the
 * cuts, where the cut pieces will be laid out and the knife holder's rotation. All of these are
 * stored on the destination's SushiCutContextSetupHolder. In the normal path it takes the
 * cut-possible piece from the fish cutting board and makes its rigidbody kinematic. It then runs
 * the calculations in a fixed order: cut point ordering and knife rotation read the camera
 * rotation written first, and knife initialization reads the first cut point. In fast-cut mode it
 * only recomputes the camera around the board and keeps the stored setup, stopping early when none
 * exists yet.
 */
using System.Collections.Generic;
using Sushi;
using UnityEngine;
using LanleTix;

public class SushiCutContextPrepareStrategy : BaseContextStrategy
{
    private FishCuttingBoard fishCuttingBoard;
    private SushiCutContextSetupHolder sushiCutContextSetupHolder;
    private ProductPart productToCut;

    public float Context_CameraDistance { get; set; }
    public float Context_CameraPitchAngle { get; set; }
    public float Context_CameraYawAngle { get; set; }
    public float Context_KnifeInitialMoveDuration { get; set; }
    public float Context_IsFastCut { get; set; }

    /// <summary>
    /// A float setting used as a flag: values above 0.5 turn fast cut on.
    /// </summary>
    private bool IsFastCut => Context_IsFastCut > 0.5f;

    public override BaseContextStrategy ExecuteContext(ContextObjectData srcData, ContextObjectData destData,
        ContextStrategies strategy, System.Action callback = null)
    {
        base.ExecuteContext(srcData, destData, strategy, callback);

        Context_CameraDistance = GetFloatPropertyValue(strategy, nameof(Context_CameraDistance));
        Context_CameraPitchAngle = GetFloatPropertyValue(strategy, nameof(Context_CameraPitchAngle));
        Context_CameraYawAngle = GetFloatPropertyValue(strategy, nameof(Context_CameraYawAngle));
        Context_KnifeInitialMoveDuration = GetFloatPropertyValue(strategy, nameof(Context_KnifeInitialMoveDuration));
        Context_IsFastCut = GetFloatPropertyValue(strategy, nameof(Context_IsFastCut));

        fishCuttingBoard = destData.GetComponent<FishCuttingBoard>();
        sushiCutContextSetupHolder = destData.GetComponent<SushiCutContextSetupHolder>();

        if (IsFastCut)
        {
            if (sushiCutContextSetupHolder.ProductToCut == null)
            {
                // Can't initialize without calculated setup first
                Initialize(true);
                return this;
            }
            
            // Fast cut aims the camera at the whole board rather than the piece; the cut points
            // and placements already on the holder are left as they are.
            PrepareCameraSetup(FpsCamera.Me.transform, fishCuttingBoard);
        }
        else
        {
            if (!fishCuttingBoard.TryGetCutPossibleMovable(out productToCut))
            {
                Initialize(true);
                return this;
            }

            // Stored on the holder; a later fast-cut run checks it to know that a full setup
            // exists.
            sushiCutContextSetupHolder.ProductToCut = productToCut;

            productToCut.PhysicsController.MoveRigidbody
                .IsKinematicExtended(true); // Needed to register GridPositionsSpawnPoints Bounds

            //Order matters here
            PrepareCameraSetup(FpsCamera.Me.transform, productToCut);
            CalculateCutPoints();
            CalculatePlacementSetups();
            CalculateKnifeHolderRotation();
            InitCutContextKnifeController();
        }

        Initialize(true);
        return this;
    }

    /// <summary>
    /// The camera sits Context_CameraDistance back from the target along the chosen flat forward.
    /// That offset is yawed around world up, then pitched around the horizontal axis taken from the
    /// unyawed forward, and the camera looks straight at the target's position. Example: distance 2
    /// with zero pitch and yaw puts the camera 2 units behind the target at its height.
    /// </summary>
    private void PrepareCameraSetup(Transform playerCameraTransform, IMovable targetObject)
    {
        // calculate the flat forward
        Vector3 worldSpaceCameraForward = CalculateWorldSpaceCameraForward(targetObject, playerCameraTransform);

        // calculate an axis perpendicular to the direction towards target that is on the XZ plane, so it can be used to allow pitching
        Vector3 flatRotationAxis = Vector3.Cross(Vector3.up, worldSpaceCameraForward);

        // calculate the position
        Vector3 cameraFlatOffset = -worldSpaceCameraForward * Context_CameraDistance;

        // apply rotations
        Quaternion pitch = Quaternion.AngleAxis(Context_CameraPitchAngle, flatRotationAxis);
        Quaternion yaw = Quaternion.AngleAxis(Context_CameraYawAngle, Vector3.up);
        cameraFlatOffset = pitch * yaw * cameraFlatOffset;

        Transform targetObjectTransform = targetObject.gameObject.transform;

        Vector3 pos = cameraFlatOffset + targetObjectTransform.position;
        Quaternion rot = Quaternion.LookRotation(targetObjectTransform.position - pos);

        sushiCutContextSetupHolder.CameraPosition = pos;
        sushiCutContextSetupHolder.CameraRotation = rot;
    }

    /// <summary>
    /// Of the two opposite directions along the piece's shorter side, returns the one pointing the
    /// same way as the player's flattened view, judged by the sign of the dot product.
    /// </summary>
    private Vector3 CalculateWorldSpaceCameraForward(IMovable productToFocus, Transform playerCameraTransform)
    {
        // get the flat version of camera direction
        Vector3 flatCameraDir = playerCameraTransform.forward.With(y: 0);
        Vector3 shorterSideFlatDirection = GetShorterSideFlatDirection(productToFocus);
        
        if (Vector3.Dot(flatCameraDir, shorterSideFlatDirection) > 0f)
        {
            return shorterSideFlatDirection;
        }
        
        return -shorterSideFlatDirection;
    }

    private Vector3 GetShorterSideFlatDirection(IMovable productToFocus)
    {
        Bounds localBounds = productToFocus.LocalSpaceBounds;
        Transform productToFocusTransform = productToFocus.gameObject.transform;

        // Uses the object's right axis when its x extent is smaller, otherwise its forward axis,
        // so equal sizes pick forward; both are flattened to the XZ plane and normalized.
        return localBounds.size.x < localBounds.size.z
            ? productToFocusTransform.right.With(y: 0).normalized
            : productToFocusTransform.forward.With(y: 0).normalized;
    }

    /// <summary>
    /// Places cutCount - 1 cuts evenly between the two ends of the longer axis, so the piece splits
    /// into cutCount parts. Example: cutCount 4 gives lerp factors 0.25, 0.5 and 0.75; cutCount 1
    /// or less adds no point. InitCutContextKnifeController later reads CutPoints[0], so it needs a
    /// cutCount of at least 2.
    /// </summary>
    private void CalculateCutPoints()
    {
        Bounds localSpaceBounds = productToCut.LocalSpaceBounds;
        
        CalculateCutPointsMinMax(localSpaceBounds, productToCut.transform.rotation, out Vector3 minPos,
            out Vector3 maxPos);

        sushiCutContextSetupHolder.CutPoints.Clear();

        int cutCount = Game.Configurations.Sushi.SushiCutProducts.GetCutResultCount(productToCut.ID);

        // Only the world position is added, since the min and max points were already rotated by
        // the object's rotation.
        Vector3 localToWorld = productToCut.transform.position;

        for (int i = 1; i < cutCount; i++)
        {
            Vector3 cutWorldPos = localToWorld + Vector3.Lerp(minPos, maxPos, (float) i / cutCount);

            sushiCutContextSetupHolder.CutPoints.Add(cutWorldPos);
        }
    }

    // returns the local space min and max points when looking at the cut object
    private void CalculateCutPointsMinMax(Bounds bounds,
        Quaternion objectToCutRot,
        out Vector3 minPos,
        out Vector3 maxPos)
    {
        // this should match the real Right and Left (Vector3.Negate(Vector3.Cross(camera.Forward, Vector3.up)))
        bounds.min.ExtractXZ(out float minX, out float minZ);
        bounds.max.ExtractXZ(out float maxX, out float maxZ);

        // The cut line runs along the longer of x and z through the bounds center with y set to 0;
        // equal sizes use z.
        if (bounds.size.x > bounds.size.z)
        {
            minPos = new Vector3(minX, 0, bounds.center.z);
            maxPos = new Vector3(maxX, 0, bounds.center.z);
        }
        else
        {
            minPos = new Vector3(bounds.center.x, 0, minZ);
            maxPos = new Vector3(bounds.center.x, 0, maxZ);
        }

        minPos = objectToCutRot * minPos;
        maxPos = objectToCutRot * maxPos;

        // If max lies to the camera's right of min, the ends are swapped, so the first cut point
        // always falls on the camera's right and the cuts run right to left on screen. This needs
        // CameraRotation to be set first.
        Vector3 localPointDirection = maxPos - minPos;
        Vector3 rightInGlobalSpace = sushiCutContextSetupHolder.CameraRotation * Vector3.right;

        // camera is sideways, so it will show y lines from left to right in that case and we should reverse the min and max
        if (Vector3.Dot(localPointDirection, rightInGlobalSpace) > 0)
        {
            Vector3 temp = maxPos;
            Vector3 temp2 = minPos;
            minPos = temp;
            maxPos = temp2;
        }
    }

    private void CalculatePlacementSetups()
    {
        sushiCutContextSetupHolder.SashimiCutPlacementSetups.Clear();
        sushiCutContextSetupHolder.StandardCutPlacementSetups.Clear();

        // Both lists are cleared before the lookup, so a missing config entry leaves them empty
        // rather than holding an earlier piece's placements.
        if (!Game.Configurations.Sushi.SushiCutProducts.TryFind(productToCut.ID, out var productsFromCutConfig))
        {
            Debug.LogError($"No matching products with ID {productToCut.ID}");
            return;
        }

        // An ID above -1 means the config has that product; each list gets one placement per
        // resulting piece, which is the cut point count plus one.
        if (productsFromCutConfig.NigiriProductID > -1)
        {
            List<(Vector3, Quaternion)> nigiriSetup = new List<(Vector3, Quaternion)>();

            CalculateProductsPlacementSetup(productsFromCutConfig.NigiriProductID, 
                sushiCutContextSetupHolder.CutPoints.Count + 1, nigiriSetup);
            sushiCutContextSetupHolder.SashimiCutPlacementSetups.AddRange(nigiriSetup);
        }

        if (productsFromCutConfig.StandardProductID > -1)
        {
            List<(Vector3, Quaternion)> standardSetup = new List<(Vector3, Quaternion)>();

            CalculateProductsPlacementSetup(
                productsFromCutConfig.StandardProductID, 
                sushiCutContextSetupHolder.CutPoints.Count + 1, standardSetup);
            sushiCutContextSetupHolder.StandardCutPlacementSetups.AddRange(standardSetup);
        }
    }

    /// <summary>
    /// Loads the product's prefab by its ID and takes its renderer bounds rotated back into the
    /// renderer's own orientation. The board's grid spawn point then fits productCount such bounds
    /// around the piece's position and appends the positions and rotations to result.
    /// </summary>
    private void CalculateProductsPlacementSetup(int productId, int productCount, List<(Vector3, Quaternion)> result)
    {
        GameObject sourceModel = Game.AssetBundles
            .LoadAsset<GameObject>(AssetBundleType.PARTS, productId.ToString());
        
        Renderer rend = sourceModel.GetComponent<MovablePhysics>().CurrentRenderer;

        Bounds localBounds = rend.bounds.GetRotatedBounds(Quaternion.Inverse(rend.transform.rotation));

        fishCuttingBoard.GridPositionsSpawnPoint.GetBoundsFitSetup(localBounds, productCount,
            productToCut.transform.position, productToCut, result);
    }

    /// <summary>
    /// Of the two look rotations along the piece's shorter side, keeps the one closer in angle to
    /// the camera rotation, so the knife holder points roughly the way the camera looks.
    /// </summary>
    private void CalculateKnifeHolderRotation()
    {
        Vector3 shorterSideFlatDirection = GetShorterSideFlatDirection(productToCut);
        Quaternion dirRot = Quaternion.LookRotation(shorterSideFlatDirection);
        
        Quaternion revDirRot = Quaternion.LookRotation(-shorterSideFlatDirection);

        Quaternion cameraRot = sushiCutContextSetupHolder.CameraRotation;
        bool isForwardCloser = Quaternion.Angle(cameraRot, dirRot) < Quaternion.Angle(cameraRot, revDirRot);

        sushiCutContextSetupHolder.KnifeHolderRotation = isForwardCloser ? dirRot : revDirRot;
    }

    /// <summary>
    /// Needs the knife holder rotation and at least one cut point already stored, which is why it
    /// runs last.
    /// </summary>
    private void InitCutContextKnifeController()
    {
        DestData.GetComponent<SushiCutContextKnifeController>().Init
        (
            SrcData.GetComponent<IMovable>(),
            sushiCutContextSetupHolder.KnifeHolderRotation,
            sushiCutContextSetupHolder.CutPoints[0],
            Context_KnifeInitialMoveDuration
        );
    }
}
