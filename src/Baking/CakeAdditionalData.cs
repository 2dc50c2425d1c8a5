/*
 * Serializable record holding a cake ID and its top and side covering multipliers; the constructor
 * can set only the ID, and all three values are exposed read-only.
 */
using System;
using UnityEngine;

namespace Baking
{
  [Serializable]
  public class CakeAdditionalData
  {
    [SerializeField]
    private int cakeID;

    [SerializeField]
    private float cakeTopCoveringMultiplier;

    [SerializeField]
    private float cakeSideCoveringMultiplier;

    public int CakeID => cakeID;
    public float CakeTopCoveringMultiplier => cakeTopCoveringMultiplier;
    public float CakeSideCoveringMultiplier => cakeSideCoveringMultiplier;

    public CakeAdditionalData()
    {
    }

    public CakeAdditionalData(int id)
    {
      cakeID = id;
    }
  }
}
