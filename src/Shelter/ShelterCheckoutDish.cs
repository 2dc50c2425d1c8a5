/*
 * Pairs a dish's container with its score and optional checkout choices, and checks whether the
 * dish meets what it was assigned.
 */
namespace Shelter
{
    public class ShelterCheckoutDish
    {
        public ShelterCheckoutChoices CheckoutChoices { get; }
        public ShelterCheckoutDishScore Score { get; }
        public Container DishContainer { get; }

        /// <summary>
        /// Since ?? binds looser than ||, a quest requirement's result wins when present. Otherwise
        /// the result is true with no choices, or the special order check.
        /// </summary>
        public bool DoesMeetAssignedRequirements => CheckoutChoices?.QuestRequirement?.DoesDishMeetRequirement(this.DishContainer, Score) 
                                                    ?? CheckoutChoices == null 
                                                    || ShelterCheckoutService.DoesDishMeetSpecialOrderCriteria(CheckoutChoices.SpecialOrder, Score);

        public ShelterCheckoutDish(Container dishContainer, ShelterCheckoutDishScore score, ShelterCheckoutChoices shelterCheckoutChoices)
        {
            this.DishContainer = dishContainer;
            CheckoutChoices = shelterCheckoutChoices;
            Score = score;
        }
    }
}
