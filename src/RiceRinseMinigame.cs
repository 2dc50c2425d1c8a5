using System;
using UnityEngine;
using LanleTix;

/// <summary>
/// Tracks which grid cells of a bowl have passed under the water point, and reports the rinse as
/// done once enough of them have.
/// </summary>
public class RiceRinseMinigame
{
    private CellData[] minigameCells;

    private Camera playerCamera;
    private Transform liquidSpawnTransform;
    private IMovable containerMovable;

    private float processedCellsCompletePercentage;

    /// <summary>
    /// The gridSize must be at least 2, because the cell size divides by gridSize - 1.
    /// </summary>
    public RiceRinseMinigame(Camera playerCamera, Transform liquidSpawnTransform, IMovable containerMovable, int gridSize, float processedCellsCompletePercentage)
    {
        this.playerCamera = playerCamera;
        this.liquidSpawnTransform = liquidSpawnTransform;
        this.containerMovable = containerMovable;

        this.processedCellsCompletePercentage = processedCellsCompletePercentage;

        PrepareLogicCells(gridSize);
    }

    private void PrepareLogicCells(int gridSize)
    {
        // GridSize in this case is count of cells on general axis (x or y).
        // For example, when gridSize is set to 4, the whole grid
        // is equal to gridSize ^ 2 or 16 cells
        minigameCells = new CellData[gridSize * gridSize];

        var rotatedBounds = containerMovable.LocalSpaceBounds;
        float sizeX = rotatedBounds.size.x;
        float sizeY = rotatedBounds.size.z;

        // Cells sizes are discreetly divided
        float cellSizeX = sizeX / (gridSize - 1);
        float cellSizeY = sizeY / (gridSize - 1);

        for (int x = 0; x < gridSize; x++)
        {
            for (int y = 0; y < gridSize; y++)
            {
                // Prepare cell rectangle to separate valid cells from others
                // by offsetting calculating the minimum position by "minus half a cell" to array for center positioning
                float cellPosX = rotatedBounds.min.x + x * cellSizeX - cellSizeX * 0.5f;
                float cellPosY = rotatedBounds.min.z + y * cellSizeY - cellSizeY * 0.5f;
                Rect cellRect = new Rect(cellPosX, cellPosY, cellSizeX, cellSizeY);

                // Prepare logical cells for reading rice processing progress by applying ones on true
                minigameCells[x * gridSize + y] = new CellData
                {
                    cellRect = cellRect,
                    wasProcessed = false
                };
            }
        }
    }

    public bool IsCompleted()
    {
        // Count the number of processed cells to determine the result of the minigame
        int processedCellCount = 0;
        for (int i = 0; i < minigameCells.Length; i++)
        {
            processedCellCount += minigameCells[i].wasProcessed ? 1 : 0;
        }

        // If the number of processed cells is not sufficient, invalidate the result
        if ((float)processedCellCount / minigameCells.Length < processedCellsCompletePercentage)
        {
            return false;
        }

        return true;
    }

    public void Update(Vector2 input)
    {
        // Coverage is sampled at the position from before this frame's move.
        UpdateCellsLogicState();
        MoveContainer(input);
    }

    private void MoveContainer(Vector2 input)
    {
        var movablePhysics = containerMovable.PhysicsController;

        Vector3 worldSpaceOffset = GetWorldSpaceOffsetForInput(input);

        Vector3 finalWorldSpacePosition = movablePhysics.MoveRigidbody.position + worldSpaceOffset;

        movablePhysics.MoveRigidbody.position = ClampWorldSpacePositionXZToBounds(movablePhysics, finalWorldSpacePosition);
    }

    private Vector3 GetWorldSpaceOffsetForInput(Vector2 input)
    {
        // Input is relative to the camera's heading on the ground, so pushing up always moves away
        // from the player.
        Vector3 flattenedPlayerForward = new Vector3(playerCamera.transform.forward.x, 0, playerCamera.transform.forward.z);
        return (Quaternion.LookRotation(flattenedPlayerForward, Vector3.up) * new Vector3(input.x, 0, input.y));
    }

    private Vector3 ClampWorldSpacePositionXZToBounds(MovablePhysics movablePhysics, Vector3 worldSpacePosition)
    {
        var triggerBounds = movablePhysics.Movable.RotatedBounds();
        var triggerPosition = liquidSpawnTransform.position;

        // The bowl's bounds are placed around the water point, so the water never leaves the
        // bowl's footprint.
        var worldSpaceCenterOffset = triggerPosition + triggerBounds.min;
        var worldSpaceMax = triggerPosition + triggerBounds.max;

        var xClampedPosition = Mathf.Clamp(worldSpacePosition.x, worldSpaceCenterOffset.x, worldSpaceMax.x);
        var yClampedPosition = Mathf.Clamp(worldSpacePosition.z, worldSpaceCenterOffset.z, worldSpaceMax.z);

        return new Vector3(xClampedPosition, worldSpacePosition.y, yClampedPosition);
    }

    private void UpdateCellsLogicState()
    {
        // Sampled in the bowl's local space, matching the cell rectangles built from
        // LocalSpaceBounds.
        var localTransformPosition =
            containerMovable.gameObject.transform.InverseTransformPoint(liquidSpawnTransform.position);
        var localPos = new Vector2(localTransformPosition.x, localTransformPosition.z);

        for (int i = 0; i < minigameCells.Length; i++)
        {
            if (minigameCells[i].cellRect.Contains(localPos))
            {
                minigameCells[i].wasProcessed = true;
            }
        }
    }

    public void DrawGizmos()
    {
        if (containerMovable == null || minigameCells == null)
        {
            return;
        }

        // Remember previous value
        Matrix4x4 matrixResidual = Gizmos.matrix;

        // Apply object local space transform for gizmos matrix
        Gizmos.matrix = containerMovable.gameObject.transform.localToWorldMatrix;

        for (int i = 0; i < minigameCells.Length; i++)
        {
            var rect = minigameCells[i].cellRect;
            var wasProcessed = minigameCells[i].wasProcessed;

            var position = new Vector3(rect.center.x, 0, rect.center.y);
            // Two dimensional rect is flat on construction so we apply a small constant for height
            var size = new Vector3(rect.size.x, 0.01f, rect.size.y);

            Gizmos.color = wasProcessed ? Color.green : Color.red;
            Gizmos.DrawWireCube(position, size);
        }

        // Return previous matrix
        Gizmos.matrix = matrixResidual;
    }

    private struct CellData
    {
        public Rect cellRect;
        public bool wasProcessed;
    }
}
