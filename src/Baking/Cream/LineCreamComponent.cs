/*
 * Draws a cream line as a spline. Each Execute call feeds in a point, and points closer to the
 * last point than the configured spacing are skipped. Every add or remove in PointsCollection
 * rebuilds the spline and its mesh from all the points. When the line reaches its configured
 * maximum point count, it raises OnCreateRequest instead, so another component can continue the
 * stroke; chained components share their joint through PrevNodeCreamComponent. Initialize must run
 * before Execute because it creates the point collection and the material.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Dreamteck.Splines;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Baking.Cream
{
    public class LineCreamComponent : BaseCreamComponent
    {
        [SerializeField] private SplineComputer splineComputer;
        [SerializeField] private SplineMesh splineMesh;

        public LineCreamComponent PrevNodeCreamComponent { get; set; }

        public ObservableCollection<Vector3> PointsCollection { get; private set; }
        public SplineComputer SplineComputer => splineComputer;
        public override MeshFilter MeshFilter => GetComponentInChildren<MeshFilter>();
        public override MeshRenderer MeshRenderer => MeshFilter.GetComponent<MeshRenderer>();
        public override CreamShapeType CreamShapeType => CreamShapeType.Line;

        public override void Initialize(CreamDataDefinitionInstance creamData)
        {
            base.Initialize(creamData);
            PointsCollection = new ObservableCollection<Vector3>();
            PointsCollection.CollectionChanged += OnPointsCollectionChanged;
            PrevNodeCreamComponent = null;
            MeshRenderer.material = CreamData.CreateCreamMaterial<LineCreamComponent>();
        }

        public override void Execute(Vector3 point, Transform parent)
        {
            // At the limit this point is dropped, and the request goes to whatever subscribed to
            // OnCreateRequest.
            if (PointsCollection.Count == CreamData.CreamDataDefinition.MaxLengthOfLineCreamPathSegments)
            {
                OnCreateRequest?.Invoke(this, parent);
                return;
            }
            TryAddNextPoint(point);
        }

        private void TryAddNextPoint(Vector3 point)
        {
            // The first point of a chained segment copies the previous segment's last point, so
            // the two lines meet without a gap.
            if (PointsCollection.Count == 0)
            {
                if (PrevNodeCreamComponent == null)
                {
                    PointsCollection.Add(point);
                    return;
                }

                PointsCollection.Add(PrevNodeCreamComponent.PointsCollection[PrevNodeCreamComponent.PointsCollection.Count - 1]);
                return;
            }

            // Example: with a spacing of 0.1 and the last point at the origin, a point at
            // (0.05,0,0) is ignored and one at (0.15,0,0) is added.
            if (Vector3.Distance(PointsCollection[PointsCollection.Count - 1], point) > CreamData.CreamDataDefinition.DistanceBetweenLineCreamPathPoints)
            {
                TryAddExtraPoints(point);
                PointsCollection.Add(point);
            }
        }

        private void TryAddExtraPoints(Vector3 point)
        {
            // This runs only for the second point of a chained segment. This segment gains the
            // previous segment's second-to-last point at its front, and the previous segment gains
            // the new point, so the two splines overlap across the joint. Each change raises
            // CollectionChanged on its own collection and rebuilds that spline.
            if (PrevNodeCreamComponent != null && PointsCollection.Count == 1)
            {
                var previousPath = PrevNodeCreamComponent.PointsCollection;
                Vector3 lastPointPreviousPath = previousPath[previousPath.Count - 2];
                PointsCollection.Insert(0, lastPointPreviousPath);
                previousPath.Add(point);
            }
        }

        public override void Bake(System.Collections.Generic.List<ICreamComponent> creamComponentsCollection, Cake cake)
        { }

        private void OnPointsCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
        {
            // ObservableCollection.Insert also reports Add, so the front insertion in
            // TryAddExtraPoints triggers a rebuild too.
            if (eventArgs.Action == NotifyCollectionChangedAction.Add || eventArgs.Action == NotifyCollectionChangedAction.Remove)
            {
                RebuildSpline();
            }
        }

        private void RebuildSpline()
        {
            SplinePoint[] splinePoints = new SplinePoint[PointsCollection.Count];
            for (int i = 0; i < PointsCollection.Count; i++)
            {
                splinePoints[i] = new SplinePoint(PointsCollection[i]);
            }
            splineComputer?.SetPoints(splinePoints, SplineComputer.Space.World);
            splineComputer?.RebuildImmediate(true, false);
            splineMesh?.RebuildImmediate();
        }

        private void OnDestroy()
        {
            if (PrevNodeCreamComponent != null)
            {
                PrevNodeCreamComponent.RebuildSpline();
            }
        }

        public static class Factory
        {
            public static LineCreamComponent Create(ICreamComponent creamComponent, Transform parent)
            {
                return Object.Instantiate(creamComponent as LineCreamComponent, parent);
            }
        }
    }
}
