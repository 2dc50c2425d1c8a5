/*
 * Tracks the active ranking asset and the player's own entry, falling back to a default asset when
 * none is set. The nested save pack copies both values out before saving and writes them back into
 * the manager after loading, reaching the manager through Me.
 */
using System.Collections.Generic;
using UnityEngine;

public class SweetgramRankingManager : LanleTix.TemporalSingleton<SweetgramRankingManager>
{
    [SerializeField]
    private SweetgramRankingData defaultRankingData;

    [SerializeField]
    private SweetgramRankingData currentRanking;
    public SweetgramRankingData CurrentRanking
    {
        get
        {
            // Lazily fills the field on first read, so callers never see null while a default
            // asset is assigned.
            if (currentRanking == null)
            {
                currentRanking = GetCurrentRanking();
            }

            return currentRanking;
        }

        set => currentRanking = value;
    }

    public SweetgramParticipant PlayerRanking { get; private set; }

    public class SweetgramRankingManagerSave : ISavePack
    {
        public SweetgramRankingData CurrentRanking;
        public SweetgramParticipant PlayerRanking;

        /// <summary>
        /// A save without a ranking restores the default asset instead of leaving the field empty.
        /// </summary>
        public void AfterLoad()
        {
            if (CurrentRanking != null)
            {
                Me.currentRanking = CurrentRanking;
            }
            else
            {
                Me.currentRanking = Me.defaultRankingData;
            }

            Me.PlayerRanking = PlayerRanking;
        }

        public void BeforeSave()
        {
            // Reads the backing field, not the property, so saving does not trigger the lazy
            // default.
            CurrentRanking = Me.currentRanking;
            PlayerRanking = Me.PlayerRanking;
        }

        /// <summary>
        /// Returning false with a null payload tells the caller this pack has no binary data.
        /// </summary>
        public bool BinaryData(out int id, out byte[] data)
        {
            id = int.MinValue;
            data = null;
            return false;
        }

        public void DeserializeBinary(Dictionary<int, byte[]> data)
        {
        }
    }

    /// <summary>
    /// Returns the default asset.
    /// </summary>
    public SweetgramRankingData GetCurrentRanking()
    {
        return defaultRankingData;
    }

    private void UpdateRanking()
    {
        SweetgramRankingData newRanking = ScriptableObject.CreateInstance<SweetgramRankingData>();
        newRanking.Participants = new List<SweetgramParticipant>();
        for (int i = 0; i < CurrentRanking.Participants.Count; i++)
        {
        }

        newRanking.SortParticipants();

        CurrentRanking = newRanking;
    }

    [ContextMenu("Sort participants")]
    private void SortRanking()
    {
        // Sorts the current asset's own list in place; when no ranking was set, that is the
        // default asset.
        CurrentRanking.SortParticipants();
    }

}
