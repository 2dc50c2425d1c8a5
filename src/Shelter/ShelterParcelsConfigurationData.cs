/*
 * Holds parcel waiting-time settings read through getters: a base wait in realtime seconds, an
 * item batch size and the time added per batch, all defaulting to zero.
 */
using System;
using UnityEngine;

namespace Shelter
{
   [Serializable]
   public class ShelterParcelsConfigurationData
   {
      public int BaseWaitTime => baseWaitTime;
      public int ItemIncrementCount => itemIncrementCount;
      public int TimePerItemsBatch => timePerItemsBatch;
      
      [Tooltip("Base waiting time for parcel in realtime seconds.")]
      [SerializeField]
      private int baseWaitTime;
      
      [Tooltip("Increment parcel wait time for every {X} items inside.")]
      [SerializeField]
      private int itemIncrementCount;
      
      [Tooltip("How much time is added for every {X} items.")]
      [SerializeField]
      private int timePerItemsBatch;
   }
}
