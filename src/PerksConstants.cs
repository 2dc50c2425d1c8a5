/*
 * Holds tunable perk values in a ScriptableObject asset. On first access, Me loads the asset named
 * perksConsts from Resources, passes it through GetInstance and caches the result.
 */
using UnityEngine;

using LanleTix;

[CreateAssetMenu(fileName = "PerksConstants", menuName = "CS/PerksConstants", order = 112)]
public class PerksConstants : ScriptableObjectExtended<PerksConstants>
{
    #region Variables

    public int QuestCount = 2;
    public int MinStars = 7;
    public float SlowMotionMultipler = 0.3f;
    /// <summary>
    /// Has no initializer, so it is 0 unless the asset sets it.
    /// </summary>
    public float QuickStepsMultipler;
    public float LongRangeMultipler;

    private static PerksConstants me;
    public static PerksConstants Me
    {
        get
        {
            if (me == null)
                me = GetInstance(Resources.Load<PerksConstants>("perksConsts"));

            return me;
        }
    }
    #endregion

    #region Methods

    #endregion
}
