/*
 * A paper towel roll that tracks a sheet count, swaps its mesh and colliders to match that count,
 * and saves the count. Every change goes through SetSheetCount, which rejects negatives and picks
 * the setup record for the new count. Awake starts from initialSheetCount, and loading a save
 * restores the saved count.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sushi
{
    public class SushiPaperTowel : DummyMovable
    {
        class SaveData : DummySave
        {
            public int currentSheetCount;

            public override MovableSave Set(IMovable movable)
            {
                base.Set(movable);
                
                if (movable is SushiPaperTowel paperTowel)
                    currentSheetCount = paperTowel.CurrentSheetCount;

                return this;
            }
            
            public override IMovable AfterLoadMovable()
            {
                var movable = base.AfterLoadMovable();
                if (movable is SushiPaperTowel paperTowel)
                    paperTowel.SetSheetCount(currentSheetCount);
                return movable;
            }
        }

        [Serializable]
        class SetupRecord
        {
            /// <summary>
            /// The smallest sheet count at which this record's mesh is used.
            /// </summary>
            [SerializeField] int minimumSheetCount;
            [SerializeField] Mesh mesh;

            public int MinimumSheetCount => minimumSheetCount;
            public Mesh Mesh => mesh;
        }
        
        [Header("Sushi Paper Towel")]
        [SerializeField] int initialSheetCount;
        [SerializeField] MeshFilter meshFilter;
        [SerializeField] List<MeshCollider> meshCollidersToUpdate;
        [SerializeField] List<SetupRecord> setupRecords;

        public int CurrentSheetCount { get; private set; }
        public bool HasAnySheet => CurrentSheetCount > 0;

        public override void Awake()
        {
            base.Awake();
            SetSheetCount(initialSheetCount);
        }

        public override MovableSave SaveMovable() => enabled && !SaveIsBlocked ? new SaveData().Set(this) : null;

        public void DecreaseSheetCount(int decreaseCount)
        {
            // No bound is checked here: taking more sheets than remain gives a negative count,
            // which SetSheetCount rejects with an exception.
            SetSheetCount(CurrentSheetCount - decreaseCount);
        }

        public void SetSheetCount(int sheetCount)
        {
            if (sheetCount < 0)
                throw new ArgumentException("Can't assign negative value of sheet count.");
            
            CurrentSheetCount = sheetCount;
            RefreshSetup();
        }

        void RefreshSetup()
        {
            if (TryGetCurrentSetupRecord(out var setupRecord))
            {
                UpdateMeshFilterMesh(setupRecord.Mesh);
                UpdateMeshColliders(setupRecord.Mesh);
                return;
            }
            
            // Reached when the count is below every record's minimum; in that case the previous
            // mesh stays in place.
            Debug.LogError("Failed to find setup for current number of sheets.");
        }

        bool TryGetCurrentSetupRecord(out SetupRecord result)
        {
            // Scans from the last record and takes the first whose minimum the count reaches, so
            // records are expected in rising order: minimums 0, 3 and 6 with 4 sheets pick the
            // record with minimum 3.
            for (int i = setupRecords.Count - 1; i >= 0; i--)
            {
                if (CurrentSheetCount >= setupRecords[i].MinimumSheetCount)
                {
                    result = setupRecords[i];
                    return true;
                }
            }

            result = null;
            return false;
        }

        void UpdateMeshFilterMesh(Mesh mesh)
        {
            meshFilter.sharedMesh = mesh;
        }

        void UpdateMeshColliders(Mesh mesh)
        {
            foreach (var meshCollider in meshCollidersToUpdate)
            {
                // Every listed collider gets the same mesh as the visible mesh.
                meshCollider.sharedMesh = mesh;
            }
        }
    }
}
