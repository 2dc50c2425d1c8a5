/*
 * Flags choosing which views a shelter day summary shows; each value is one bit, so views combine
 * with bitwise OR.
 */
using CS.GUI;
using UnityEngine;
using TMPro;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Shelter.GUI;
namespace Shelter.GUI {
    [System.Flags]
    public enum ShelterDaySummaryViewType {
        Earnings = (1 << 0),
        DishesSummary = (1 << 1),
        NpcInteraction = (1 << 2),
        Caravan = (1 << 3),
        WorldMapProxy = (1 << 4),
        EndDayPopup = (1 << 5),
        /// <summary>
        /// All is 63, with every one of the six bits set.
        /// </summary>
        All = Earnings | DishesSummary | NpcInteraction | Caravan | WorldMapProxy | EndDayPopup
    }
}
