/*
 * Shows and edits the covering on one part of a cake, and keeps its mesh, material and click
 * collider in step with the covering and with a linked neighbour. It stores the applied definition
 * instance and looks up mesh and material in a serialized table. A row is picked by this
 * covering's type and, when a connected covering is set, that neighbour's type too. The chosen
 * mesh goes to every listed filter, collider and paint target. A separate interactable collider
 * follows the covering tool the player holds and is refreshed on pick-up, drop, tool changes and
 * neighbour changes. Awake subscribes to these events and OnDestroy removes the same handlers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Baking
{
    public class CakeCovering : Clickable, ICakeCoveringHolder
    {
        /// <summary>
        /// Optional neighbouring covering. When set, its covering type is part of every mesh
        /// lookup, and its CoveringChanged event refreshes this object.
        /// </summary>
        [SerializeField]
        private CakeCovering connectedCakeCovering = null;

        [SerializeField]
        private MeshCollider interactableCollider = null;
        [SerializeField]
        private MeshFilter interactableMeshFilter = null;

        [SerializeField]
        private GameObject coveringParent = null;
        [SerializeField]
        private MeshRenderer coveringMeshRenderer = null;
        /// <summary>
        /// Lookup table of covering rows. Every Find method returns the first row that matches, so
        /// row order decides which of two duplicate rows is used.
        /// </summary>
        [SerializeField]
        private List<CoveringData> coveringDataCollection = null;
        [SerializeField]
        private List<MeshCollider> meshCollidersToUpdate = null;
        [SerializeField]
        private List<MeshFilter> meshFiltersToUpdate = null;
        [SerializeField]
        private List<PaintData> paintDataToUpdate = null;

        /// <summary>
        /// Cleared by SetFrostingLock(true). While cleared, Set and Remove do nothing and the
        /// interactable collider is hidden.
        /// </summary>
        private bool canModifyCovering = true;

        public event Action CoveringChanged;

        public CakeCoveringDefinitionInstance CakeCoveringDefinitionInstance { get; private set; }

        public bool CanModifyCovering
        {
            // Reads OwnerCake without a null check, so SetOwnerCake must run before anything reads
            // this property.
            get { return canModifyCovering && OwnerCake.InteractionEnabled; }
        }

        public bool CoveringApplied
        {
            get { return CakeCoveringDefinitionInstance != null; }
        }

        public Cake OwnerCake { get; private set; }

        public int CoveringPortionSize
        {
            // Rounds the owner's portion count up and never returns less than 1. For example, 2.3
            // portions gives 3, 0 portions gives 1, and no owner gives 1.
            get { return Mathf.Max(OwnerCake != null ? Mathf.CeilToInt(OwnerCake.CurrentPortionCount) : 1, 1); }
        }

        private bool HasMaterialInstance { get; set; }

        private ICakeCoveringTool DecorationToolInHand
        {
            // Null when the active movable is not an ICakeCoveringTool, which includes the case
            // where nothing is held.
            get { return Player.Me.ActiveMovable as ICakeCoveringTool; }
        }

        /// <summary>
        /// Passing null clears the covering. The instance is randomized and locked before
        /// CoveringChanged fires, so listeners such as a connected covering see the final instance.
        /// This object's own mesh and material are then rebuilt.
        /// </summary>
        public void SetCakeCovering(CakeCoveringDefinitionInstance frostingDefinitionInstance)
        {
            if(!CanModifyCovering || !OwnerCake.InteractionEnabled)
            {
                return;
            }

            CakeCoveringDefinitionInstance = frostingDefinitionInstance;
            // The null-conditional calls let a null argument clear the covering without touching
            // any instance.
            CakeCoveringDefinitionInstance?.RandomizeTextureOffsets();
            CakeCoveringDefinitionInstance?.Lock();
            CoveringChanged?.Invoke();
            UpdateVisuals();
        }

        public void RemoveCakeCovering()
        {
            if(!CanModifyCovering)
            {
                return;
            }
            // Removal is SetCakeCovering(null) behind the same modify check.
            SetCakeCovering(null);
        }

        /// <summary>
        /// A true argument blocks changes to the covering; false allows them again, as long as the
        /// owner cake still has interaction enabled.
        /// </summary>
        public void SetFrostingLock(bool locked)
        {
            canModifyCovering = !locked;
        }

        public override void OnHover(bool over, bool beforeClick, bool LookForRange = true)
        {
            base.OnHover(over, beforeClick, LookForRange);
            // The notification is sent on every hover call, both when entering and when leaving,
            // and is skipped if no BakingService is registered.
            Game.Services.GetService<BakingService>()?.CakeEvents?.NotifyCakeCoveringHovered(this);
        }

        public override void Awake()
        {
            base.Awake();
            // Runs before any covering is set, so the table row for type None decides what is
            // shown at start.
            UpdateVisuals();

            if(connectedCakeCovering != null)
            {
                connectedCakeCovering.CoveringChanged += HandleOnConnectedCakeCoveringChanged;
            }

            BakingService bakingService;

            // If the service is not registered yet at Awake, tool-change events are never received
            // by this instance.
            if(Game.Services.TryGetService(out bakingService))
            {
                bakingService.OthersEvents.CoveringDecorationToolChanged += HandleOnCoveringDecorationToolChanged;
            }

            // The handlers touch this object's components, so OnDestroy must remove them again.
            ActionsManager.OnPickUp += HandleOnPickUp;
            ActionsManager.OnDrop   += HandleOnDrop;
        }

        public void SetOwnerCake(Cake cake)
        {
            OwnerCake = cake;
        }

        /// <summary>
        /// Undoes each subscription made in Awake.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if(connectedCakeCovering != null)
            {
                connectedCakeCovering.CoveringChanged -= HandleOnConnectedCakeCoveringChanged;
            }
            
            BakingService bakingService;

            if(Game.Services.TryGetService(out bakingService))
            {
                bakingService.OthersEvents.CoveringDecorationToolChanged -= HandleOnCoveringDecorationToolChanged;
            }

            ActionsManager.OnPickUp -= HandleOnPickUp;
            ActionsManager.OnDrop   -= HandleOnDrop;
        }

        protected virtual void OnValidate()
        {
            // Refreshes each row's inspector label while editing values in the editor.
            coveringDataCollection.ForEach(element => element.UpdateNiceName());
        }

        /// <summary>
        /// The neighbour's type is part of both the mesh and material lookup, so visuals and the
        /// interactable collider are rebuilt together.
        /// </summary>
        private void HandleOnConnectedCakeCoveringChanged()
        {
            UpdateVisuals();
            UpdateInteractableObjects();
        }

        /// <summary>
        /// Keeps this component enabled only while a covering tool is held. It writes enabled only
        /// when the value actually changes.
        /// </summary>
        private void UpdateEnabledState()
        {
            if(DecorationToolInHand == null)
            {
                if(enabled)
                {
                    enabled = false;
                }
            }
            else
            {
                if(!enabled)
                {
                    enabled = true;
                }
            }
        }

        /// <summary>
        /// While modifying is not allowed, the collider's object is hidden and no lookup is done.
        /// </summary>
        private void UpdateInteractableObjects()
        {
            UpdateEnabledState();

            if (!CanModifyCovering)
            {
                interactableCollider.gameObject.SetActive(false);
                return;
            }

            // The collider's type comes from the held tool, not from the applied covering.
            CakeCoveringType colliderCakeCoveringType = GetInteractableColliderCakeCoveringType();
            Mesh interactableMesh = FindInteractableMesh(colliderCakeCoveringType);

            if (interactableCollider != null && interactableMeshFilter != null)
            {
                // With no matching row the collider and filter are hidden, but the null mesh is
                // still written to both.
                bool shouldEnableInteractableComponents = interactableMesh != null;
                SetActiveChecked(interactableCollider, shouldEnableInteractableComponents);
                SetActiveChecked(interactableMeshFilter, shouldEnableInteractableComponents);
                // Each sharedMesh is assigned only when it differs, which avoids redundant
                // reassignment.
                if(interactableCollider.sharedMesh != interactableMesh)
                {
                    interactableCollider.sharedMesh = interactableMesh;
                }
                if(interactableMeshFilter.sharedMesh != interactableMesh)
                {
                    interactableMeshFilter.sharedMesh = interactableMesh;
                }
            }
        }

        /// <summary>
        /// No tool gives None. A tool with no covering loaded gives the currently applied
        /// covering's type, or None. A tool carrying a covering gives that covering's type.
        /// </summary>
        private CakeCoveringType GetInteractableColliderCakeCoveringType()
        {
            CakeCoveringType result = CakeCoveringType.None;

            if(DecorationToolInHand != null && DecorationToolInHand.CurrentCoveringDefinitionInstance == null)
            {
                result = CakeCoveringDefinitionInstance?.CakeCoveringType ?? CakeCoveringType.None;
            }
            else if(DecorationToolInHand != null && DecorationToolInHand.CurrentCoveringDefinitionInstance != null)
            {
                result = DecorationToolInHand.CurrentCoveringDefinitionInstance.CakeCoveringType;
            }

            return result;
        }

        /// <summary>
        /// Mesh first, then material; the two lookups are independent.
        /// </summary>
        private void UpdateVisuals()
        {
            UpdateVisualsMesh();
            UpdateVisualsMaterial();
        }

        /// <summary>
        /// Without a connected covering, only the row's own type is matched and its connected type
        /// is ignored. With one, both types must match.
        /// </summary>
        private void UpdateVisualsMesh()
        {
            Mesh meshToSet = null;

            if(connectedCakeCovering == null)
            {
                CakeCoveringType selfCakeCoveringType = CakeCoveringDefinitionInstance?.CakeCoveringType ?? CakeCoveringType.None;
                meshToSet = FindSelfCoveringMesh(selfCakeCoveringType);
            }
            else
            {
                CakeCoveringType selfCakeCoveringType = CakeCoveringDefinitionInstance?.CakeCoveringType ?? CakeCoveringType.None;
                CakeCoveringType connectedCakeCoveringType = connectedCakeCovering?.CakeCoveringDefinitionInstance?.CakeCoveringType ?? CakeCoveringType.None;
                meshToSet = FindCoveringMesh(selfCakeCoveringType, connectedCakeCoveringType);
            }

            // With no mesh found, the parent and every target are hidden, and the targets keep
            // whatever mesh they had before.
            coveringParent?.gameObject.SetActive(meshToSet != null);

            meshFiltersToUpdate.ForEach(element => {
                element.gameObject.SetActive(meshToSet != null);
            });
            paintDataToUpdate.ForEach(element => {
                element.gameObject.SetActive(meshToSet != null);
            });
            meshCollidersToUpdate.ForEach(element => {
                element.gameObject.SetActive(meshToSet != null);
            });
            if(meshToSet != null)
            {
                meshFiltersToUpdate.ForEach(element => {
                    element.sharedMesh = meshToSet;
                });
                paintDataToUpdate.ForEach(element => {
                    element.Mesh = meshToSet;
                });
                meshCollidersToUpdate.ForEach(element => {
                    element.sharedMesh = meshToSet;
                });
            }
        }

        /// <summary>
        /// The override material is always looked up by the pair of types, with None standing in
        /// for a missing neighbour.
        /// </summary>
        private void UpdateVisualsMaterial()
        {
            CakeCoveringType selfCakeCoveringType = CakeCoveringDefinitionInstance?.CakeCoveringType ?? CakeCoveringType.None;
            CakeCoveringType connectedCakeCoveringType = connectedCakeCovering?.CakeCoveringDefinitionInstance?.CakeCoveringType ?? CakeCoveringType.None;
            Material mat = FindOverriddenMaterial(selfCakeCoveringType, connectedCakeCoveringType);

            // Destroys the copy this object made on an earlier call before a new one replaces it.
            if (HasMaterialInstance)
            {
                Destroy(coveringMeshRenderer.sharedMaterial);
            }

            // With an override material, a fresh copy is made and given the definition's colour
            // and metallic value. Without one, the definition's own material is shared directly.
            if (mat != null && CakeCoveringDefinitionInstance != null)
            {            
                Color matColor = Color.white;
                // Read from the definition's material so the override copy keeps the definition's
                // metallic look.
                float metallic = CakeCoveringDefinitionInstance.CakeCoveringMaterial.GetFloat("_Metallic");

                // If neither branch matches, the colour stays white.
                if(CakeCoveringDefinitionInstance.OriginalDefinition.IsCustomizable == true) 
                {
                    matColor = CakeCoveringDefinitionInstance.CakeCoveringColor; 
                }
                else if (CakeCoveringDefinitionInstance.OriginalDefinition.IsCustomizable == false)
                {
                    matColor = CakeCoveringDefinitionInstance.CakeCoveringMaterial.color; 
                }

                coveringMeshRenderer.sharedMaterial = new Material(mat);
                coveringMeshRenderer.sharedMaterial.color = matColor;
                coveringMeshRenderer.sharedMaterial.SetFloat("_Metallic", metallic);                     

                HasMaterialInstance = true;
            }
            else if(mat == null && CakeCoveringDefinitionInstance != null)
            {
                // The null-coalescing fallback keeps the current material if the definition has
                // none.
                coveringMeshRenderer.sharedMaterial = CakeCoveringDefinitionInstance?.CakeCoveringMaterial ?? coveringMeshRenderer.sharedMaterial;
                HasMaterialInstance = false;
            }
        }

        /// <summary>
        /// Matches on the row's own type only, so the first row of that type wins whatever its
        /// connected type is.
        /// </summary>
        private Mesh FindInteractableMesh(CakeCoveringType cakeCoveringType)
        {
            foreach(CoveringData element in coveringDataCollection)
            {
                if(element.CakeCoveringTypeType == cakeCoveringType)
                {
                    return element.CoveringInteractableMesh;
                }
            }
            return null;
        }

        private Mesh FindSelfCoveringMesh(CakeCoveringType cakeCoveringType)
        {
            foreach(CoveringData element in coveringDataCollection)
            {
                if(element.CakeCoveringTypeType == cakeCoveringType)
                {
                    return element.CoveringMesh;
                }
            }
            return null;
        }

        /// <summary>
        /// Both the own type and the connected type must match. The first row where they do is
        /// used.
        /// </summary>
        private Mesh FindCoveringMesh(CakeCoveringType cakeCoveringType, CakeCoveringType connectedCakeCoveringType)
        {
            foreach(CoveringData element in coveringDataCollection)
            {
                if(element.CakeCoveringTypeType == cakeCoveringType 
                && element.ConnectedCakeCoveringType == connectedCakeCoveringType)
                {
                    return element.CoveringMesh;
                }
            }
            return null;
        }

        private Material FindOverriddenMaterial(CakeCoveringType cakeCoveringType, CakeCoveringType connectedCakeCoveringType)
        {
            foreach(CoveringData element in coveringDataCollection)
            {
                if(element.CakeCoveringTypeType == cakeCoveringType 
                && element.ConnectedCakeCoveringType == connectedCakeCoveringType)
                {
                    return element.OverriddenMaterial;
                }
            }
            return null;
        }

        /// <summary>
        /// Calls SetActive only when the active state would actually change; a null component is
        /// ignored.
        /// </summary>
        private void SetActiveChecked<T>(T component, bool active) where T : Component
        {
            if(component != null && component.gameObject != null
            && component.gameObject.activeSelf != active)
            {
                component.gameObject.SetActive(active);
            }
        }

        /// <summary>
        /// Each of the three event handlers ignores its argument and does the same refresh.
        /// </summary>
        private void HandleOnPickUp(IMovable movable)
        {
            UpdateInteractableObjects();
        }

        private void HandleOnDrop()
        {
            UpdateInteractableObjects();
        }

        private void HandleOnCoveringDecorationToolChanged(CakeCoveringDecorationTool cakeCoveringDecorationTool)
        {
            UpdateInteractableObjects();
        }

        /// <summary>
        /// One table row: a pair of types mapped to a visible mesh, an optional click mesh and an
        /// optional override material.
        /// </summary>
        [Serializable]
        private class CoveringData
        {
            /// <summary>
            /// Set by UpdateNiceName when OnValidate runs, and hidden from the inspector.
            /// </summary>
            [SerializeField, HideInInspector]
            private string niceName = null;

            [SerializeField]
            private CakeCoveringType cakeCoveringType = CakeCoveringType.None;
            [SerializeField]
            private CakeCoveringType connectedCakeCoveringType = CakeCoveringType.None;
            [SerializeField]
            private Mesh coveringMesh = null;
            [SerializeField, Tooltip("[ Optional interactable Mesh. If none, Covering Mesh will be used. ]")]
            private Mesh coveringInteractableMesh = null;
            [SerializeField]
            private Material overriddenMaterial = null;

            public CakeCoveringType CakeCoveringTypeType
            {
                get { return cakeCoveringType; }
            }

            public CakeCoveringType ConnectedCakeCoveringType
            {
                get { return connectedCakeCoveringType; }
            }

            public Mesh CoveringMesh
            {
                get { return coveringMesh; }
            }

            public Mesh CoveringInteractableMesh
            {
                // Falls back to the visible covering mesh when no separate interactable mesh is
                // assigned.
                get { return coveringInteractableMesh != null ? coveringInteractableMesh : coveringMesh; }
            }

            public Material OverriddenMaterial
            {
                get { return overriddenMaterial; }
            }

            public void UpdateNiceName()
            {
                niceName = $"Self type: {cakeCoveringType}. Connected type: {connectedCakeCoveringType}";
            }
        }
    }
}
