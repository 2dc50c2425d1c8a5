using UnityEngine;
using Audio;

/// <summary>
/// The audience sitting behind the kitchen.
/// Monitors the checkout score and triggers audience
/// reactions depending on the score.
/// </summary>
public class KitchenAudienceController : MonoBehaviour
{


    #region Properties

    private PlaySoundTrigger PositiveReactionSoundTrigger => positiveReactionSoundTrigger;

    private PlaySoundTrigger NeutralReactionSoundTrigger => neutralReactionSoundTrigger;
    

    private PlaySoundTrigger NegativeReactionSoundTrigger => negativeReactionSoundTrigger;

    #endregion
    
    [SerializeField]
    private PlaySoundTrigger positiveReactionSoundTrigger;

    [SerializeField]
    private PlaySoundTrigger neutralReactionSoundTrigger;

    [SerializeField]
    private PlaySoundTrigger negativeReactionSoundTrigger;
    

    #region Public methods

    public void TriggerPositiveReaction()
    {
        // Each reaction needs its trigger assigned in the inspector; an unassigned one throws when
        // the reaction fires.
        PositiveReactionSoundTrigger.Play();
    }

    public void TriggerNeutralReaction()
    {
        NeutralReactionSoundTrigger.Play();

    }

    public void TriggerNegativeReaction()
    {
        NegativeReactionSoundTrigger.Play();
    }

    #endregion

    
} // End of the kitchen audience controller class.
