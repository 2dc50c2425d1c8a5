/*
 * Drives freehand cream drawing. The first Execute call of a stroke creates a component through
 * the factory and starts the looping sound, and later calls forward each point to the current
 * node. A node asks for a successor through its OnCreateRequest callback. The controller answers
 * by creating the next component, linking a new line to the previous line, and appending it to
 * ComponentsCollection. Break ends the stroke so the next Execute starts a new one. Erase removes
 * the newest component, and Bake merges every collected component into combined meshes on the cake
 * and then destroys them. Initialize must run before Execute so the factory has cream data.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DarkTonic.MasterAudio;

namespace Baking.Cream
{
    public class CreamComponentsController : MonoBehaviour
    {
        /// <summary>
        /// Component that receives the points of the stroke in progress; it is null between
        /// strokes, which makes the next Execute create a fresh one.
        /// </summary>
        public ICreamComponent CurrentNode { get; set; }

        public CreamDataDefinitionInstance CreamData { get; private set; }

        public CreamComponentsFactory Factory { get; } = new CreamComponentsFactory();

        public CreamComponentsHelper Helper { get; } = new CreamComponentsHelper();

        public List<ICreamComponent> ComponentsCollection { get; set; } = new List<ICreamComponent>();

        /// <summary>
        /// Guards the start and end sound so that repeated start or end calls within one stroke
        /// play or stop it only once.
        /// </summary>
        private bool isDrawing;

        public void Initialize(CreamDataDefinitionInstance creamData)
        {
            CreamData = creamData;
        }

        public void Execute<T>(Vector3 point, Transform parent) where T : ICreamComponent
        {
            // The point that starts a stroke only creates the node and is not passed on to it;
            // later points reach the node through CurrentNode.Execute.
            if (CurrentNode == null)
            {
                CurrentNode = Factory.Create<T>(CreamData, parent);
                // Wiring the callback lets the node request a successor, which OnCreateRequest
                // builds and appends.
                CurrentNode.OnCreateRequest = OnCreateRequest;

                ComponentsCollection.Add(CurrentNode);

                OnStartDraw();
                return;
            }

            CurrentNode.Execute(point, parent);
        }

        public void Erase()
        {
            if (!ComponentsCollection.Any())
                return;

            // Takes the most recently created component whatever stroke it belongs to; the cast
            // below expects every collected component to derive from BaseCreamComponent.
            var creamComponent = ComponentsCollection.LastOrDefault();
            var creamMonobehaviour = creamComponent as Object;

            ComponentsCollection.Remove(creamComponent);
            Destroy(((BaseCreamComponent)creamMonobehaviour).gameObject);
        }

        public void Bake(Cake cake)
        {
            if (ComponentsCollection.Count == 0)
                return;

            // Line and shape components are merged separately, giving at most two combined
            // objects; a kind with no members yields null and is skipped.
            var combinedLineCreamComponent = Helper.CombineMeshes<LineCreamComponent>(ComponentsCollection);
            var combinedShapeCreamComponent = Helper.CombineMeshes<ShapeCreamComponent>(ComponentsCollection);

            if (combinedLineCreamComponent != null)
                cake.DecorationComponent.CakeWhippedCreams.Add(combinedLineCreamComponent);
            if (combinedShapeCreamComponent != null)
                cake.DecorationComponent.CakeWhippedCreams.Add(combinedShapeCreamComponent);

            // The sources are destroyed only after merging, because the combine step reads their
            // meshes and transforms.
            DestroyUnneccessaryCreamComponents();
        }

        private void DestroyUnneccessaryCreamComponents()
        {
            for (int i = 0; i < ComponentsCollection.Count; i++)
            {
                if (ComponentsCollection[i] is BaseCreamComponent baseCreamComponent)
                    Destroy(baseCreamComponent.gameObject);
            }

            ComponentsCollection.Clear();
        }

        private void OnCreateRequest(ICreamComponent creamComponent, Transform parent)
        {
            if (creamComponent is LineCreamComponent)
                OnLineCreateRequest(creamComponent, parent);
            else if (creamComponent is ShapeCreamComponent)
                OnShapeCreateRequest(creamComponent, parent);
        }

        private void OnLineCreateRequest(ICreamComponent creamComponent, Transform parent)
        {
            CurrentNode = Factory.Create(creamComponent, CreamData, parent);
            CurrentNode.OnCreateRequest = OnCreateRequest;

            // The link is taken before the new node is added, so it points at the latest earlier
            // line component and not at the node itself.
            if (CurrentNode is LineCreamComponent lineCreamComponent && ComponentsCollection.Count > 0)
            {
                lineCreamComponent.PrevNodeCreamComponent =
                    ComponentsCollection.Where(value => value is LineCreamComponent).Cast<LineCreamComponent>().ToList().Last();
            }

            ComponentsCollection.Add(CurrentNode);
        }

        private void OnShapeCreateRequest(ICreamComponent creamComponent, Transform parent)
        {
        }

        /// <summary>
        /// Ends the stroke without touching the collection, so the drawn cream stays until Erase or
        /// Bake.
        /// </summary>
        public void Break()
        {
            CurrentNode = null;

            OnEndDraw();
        }

        protected virtual void OnStartDraw()
        {
            if (isDrawing)
                return;
            isDrawing = true;

            // The sound is tied to this transform so that OnEndDraw can stop it through
            // StopAllSoundsOfTransform.
            MasterAudio.PlaySound3DAtTransform("CreamCovering", transform);
        }

        protected virtual void OnEndDraw()
        {
            if (!isDrawing)
                return;
            isDrawing = false;

            MasterAudio.StopAllSoundsOfTransform(transform);
        }
    }
}
