/*
 * Holds a ranking list as an asset and can reorder it by points, highest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "SweetgramRankingData", menuName = "CS/SweetgramRankingData", order = 115)]
public class SweetgramRankingData : ScriptableObject
{
    [Tooltip("There should be 49 participants in the list")]
    public List<SweetgramParticipant> Participants;


    [ContextMenu("Sort participants")]
    public void SortParticipants()
    {
        // OrderByDescending is a stable sort, so participants with equal points keep their earlier
        // relative order.
        Participants = Participants.OrderByDescending(x => x.Points).ToList();
    }
}

[Serializable]
public struct SweetgramParticipant
{
    public string Name;
    public int Points;

    /// <summary>
    /// Two participants are equal only when both Name and Points match, using ordinal string
    /// comparison.
    /// </summary>
    public static bool operator ==(SweetgramParticipant a, SweetgramParticipant b) => a.Name == b.Name && a.Points == b.Points;
    public static bool operator !=(SweetgramParticipant a, SweetgramParticipant b) => a.Name != b.Name || a.Points != b.Points;
}
