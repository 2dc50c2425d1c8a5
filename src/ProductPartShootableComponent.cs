/*
 * Cuts a shot product part with a knife plane chosen from its mesh proportions. It then blows the
 * resulting pieces away from the hit and starts their dissolve checks. GetShot stores the hit in a
 * field because the cutting coroutine reads its point afterwards. The coroutine lowers each
 * piece's solver iterations for the blast and restores the default one piece per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using LanleTix;

public class ProductPartShootableComponent : ShootableComponent
{
    private readonly Vector4 xSlicePlane = new Vector4(0.85f, 0.003f, 0.003f, 0.0f);
    private readonly Vector4 ySlicePlane = new Vector4(0.003f, 0.85f, 0.003f, 0.0f);
    private readonly Vector4 zSlicePlane = new Vector4(0.003f, 0.003f, 0.85f, 0.0f);

    [SerializeField]
    private ProductPart productPart;
    private Coroutine sliceCoroutine;

    private const int RigidbodySolverInterations = 2;

    /// <summary>
    /// Holds the last shot received; SliceInSpecificPlanes reads it after GetShot returns.
    /// </summary>
    RaycastHit hitPoint;

    private void Start()
    {
        if (productPart == null)
        {
            productPart = GetComponent<ProductPart>();
        }
    }

    public override void GetShot(RaycastHit hitPoint, float damage)
    {
        this.hitPoint = hitPoint;
        base.GetShot(hitPoint, damage);

        Mesh mesh = productPart.GetProductMesh();

        if (mesh == null)
        {
            Debug.LogWarning("Product part's mesh could not be found when cutting!");

            // Without a mesh, the plane order is z, x, x.
            sliceCoroutine = StartCoroutine(SliceInSpecificPlanes(productPart,
                new[] { zSlicePlane, xSlicePlane, xSlicePlane }));

            return;
        }

        List<float> dimensions = new() { mesh.bounds.size.x, mesh.bounds.size.y, mesh.bounds.size.z };
        // After sorting ascending, index 0 is the shortest size and index 2 the longest.
        dimensions.Sort();
        // Elongated-shape test. For example, sizes 0.2, 0.3 and 1.0 give 1.0 > 0.6 and 0.3 < 0.4,
        // so every entry becomes the plane for the longest axis.
        if (dimensions[2] > dimensions[0] * 3f && dimensions[1] < dimensions[0] * 2f)
        {
            Vector4 planeToSliceWith = SelectCorrespondingSlicePlane(dimensions[2], mesh.bounds.size);
            sliceCoroutine = StartCoroutine(SliceInSpecificPlanes(productPart,
                new[] { planeToSliceWith, planeToSliceWith, planeToSliceWith }));
        }
        else
        {
            // Otherwise the middle axis's plane comes first. For example, sizes 0.5, 0.6 and 0.7
            // fail 0.7 > 1.5 and give y, z, z.
            Vector4 firstPlaneToSliceWith = SelectCorrespondingSlicePlane(dimensions[2], mesh.bounds.size);
            Vector4 secondPlaneToSliceWith = SelectCorrespondingSlicePlane(dimensions[1], mesh.bounds.size);
            sliceCoroutine = StartCoroutine(SliceInSpecificPlanes(productPart,
                new[] { secondPlaneToSliceWith, firstPlaneToSliceWith, firstPlaneToSliceWith }));
        }
    }

    private IEnumerator SliceInSpecificPlanes(ProductPart productPart, params Vector4[] planes)
    {
        List<ProductPart> productPartsToSlice = new() { productPart };

        // Only planes[0] is applied, since the loop exits at index 1. Each pass cuts every listed
        // part and appends the new pieces to the list.
        for (int planeIndex = 0; planeIndex < planes.Length; planeIndex++)
        {
            if(planeIndex >= 1)
            {
                break;
            }
            
            List<ProductPart> newlyCreatedProductPartsFromCut = new List<ProductPart>();

            for (int partIndex = 0; partIndex < productPartsToSlice.Count; partIndex++)
            {
                List<ProductPart> newParts = productPartsToSlice[partIndex].KnifeCut(planes[planeIndex]);
                if (newParts != null)
                {
                    newlyCreatedProductPartsFromCut.AddRange(newParts);
                }
            }

            productPartsToSlice.AddRange(newlyCreatedProductPartsFromCut);
            
            // Removes entries for which IsNull holds, so later steps skip them.
            productPartsToSlice.RemoveAll(value => value.IsNull());
        }

        for (int partIndex = 0; partIndex < productPartsToSlice.Count; partIndex++)
        {
            ProductPart productPartToAddExplosionTo = productPartsToSlice[partIndex];
            Rigidbody hitRigidbody = productPartToAddExplosionTo.PhysicsController.MoveRigidbody;
            
            //To make sure there's no conflicts between scripts.
            Destroy(hitRigidbody.GetComponent<KeepTransformOnObject>());

            hitRigidbody.solverIterations = RigidbodySolverInterations;
            // Applies a force of 500 with radius 1 and no upward modifier, centred on the stored
            // hit point.
            hitRigidbody.AddExplosionForce(500f, hitPoint.point, 1f, 0f);

            CS.ProductPartDisolveController disolveController =
                productPartToAddExplosionTo.GetComponent<CS.ProductPartDisolveController>();
            disolveController?.StartDissolveChecker();
        }
        
        for (int partIndex = 0; partIndex < productPartsToSlice.Count; partIndex++)
        {
            productPartsToSlice[partIndex].PhysicsController.MoveRigidbody.solverIterations =
                Physics.defaultSolverIterations;
            // Yields after each piece, so piece i regains the default solver count after i frames.
            yield return null;
        }
        
        yield return null;
    }

    /// <summary>
    /// Matches a size back to its axis by exact float equality. Ties resolve as x, then y, then z:
    /// sizes 1, 1 and 0.2 with value 1 pick x.
    /// </summary>
    private Vector4 SelectCorrespondingSlicePlane(float dimensionValue, Vector3 dimensionsVector)
    {
        bool xDimension = dimensionValue == dimensionsVector.x;
        bool yDimension = dimensionValue == dimensionsVector.y;

        if (xDimension)
        {
            return xSlicePlane;
        }
        else if (yDimension)
        {
            return ySlicePlane;
        }
        else
        {
            return zSlicePlane;
        }
    }
}
