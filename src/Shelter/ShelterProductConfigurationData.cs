/*
 * Holds per-product settings read through getters: the product id, whether the product counts as
 * vegetarian (true unless cleared), and a radiation level limited to 1 to 5 in the inspector.
 */
using System;
using UnityEngine;

namespace Shelter
{
   [Serializable]
   public class ShelterProductConfigurationData
   {
      [SerializeField]
      private int productId;

      [SerializeField]
      private bool isVegetarian = true;

      [Range(1,5)]
      [SerializeField]
      private int radiationLevel;

      public int ProductId => productId;

      public bool IsVegetarian => isVegetarian;

      public int RadiationLevel => radiationLevel;
   }
}
