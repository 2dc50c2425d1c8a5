/*
 * Scores a decoration: each DecorationCondition gives a weight and a score clamped to 0–5, and
 * DecorationJudgement averages all conditions on its GameObject.
 */
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class DecorationCondition : MonoBehaviour
{
   [SerializeField] private float weight;

   [SerializeField] private bool criticalCondition;

   public float Weight => weight;
   public bool CriticalFail()
   {
        // With the base InternalScore of 0, any condition marked critical always fails.
        if (Score() <= 0 && criticalCondition) {
            return true;
        }
        return false;
   }
   public float Score()
   {
       return Mathf.Clamp(InternalScore(), 0, 5);
   }

   protected virtual float InternalScore() {
       return 0;
   }

}

public class DecorationJudgement : MonoBehaviour
{
    /// <summary>
    /// Any critical failure forces 0; otherwise this is the weighted mean, e.g. scores 4 and 2 with
    /// weights 1 and 3 give (4+6)/4 = 2.5; no conditions or zero total weight give 0.
    /// </summary>
    public float TotalScore() {
        var conditions = gameObject.GetComponents<DecorationCondition>().ToList();
        if (conditions.Any(c => c.CriticalFail())) {
            return 0;
        }
        else {
            float score = 0;
            float weight = 0;
            conditions.ForEach(c => {
                score += c.Score() * c.Weight;
                weight += c.Weight;
            });
            if (weight == 0) {
                return 0;
            }
            return score / weight;
        }
    }
}
