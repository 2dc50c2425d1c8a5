/*
 * A dispenser attachment object that supplies the form ID and form type for produced cakes. Clicks
 * on it are handed to the context strategy system.
 */
using UnityEngine;
using LanleTix;

namespace Baking
{
    /// <summary>
    /// This class is used for dough dispenser attachments that define the form of the produced cake.
    /// </summary>
    public class BakingDoughDispenserAttachment : DummyMovable, IBakingDoughDispenserAttachment
    {
        [SerializeField] private int doughFormID;
        [SerializeField] private FormType doughFormType;

        public int DoughFormID => doughFormID;

        public FormType DoughFormType => doughFormType;

        /// <summary>
        /// Pairs the held movable's context data with this object's context data, passing null as
        /// the first argument when the player's hand is empty.
        /// </summary>
        public override void OnLeftClick()
        {
            var targetContext = gameObject.GetComponent<ContextObjectData>();

            if (Player.Me.ActiveMovable == null)
            {
                ContextStrategyController.Me.Execute(null, targetContext);
            }
            else
            {
                var colliderContext = Player.Me.ActiveMovable.gameObject.GetComponent<ContextObjectData>();
                ContextStrategyController.Me.Execute(colliderContext, targetContext);
            }
        }

        public override void OnMoveEnd(SpawnPoint to, Vector3 offset)
        {
            base.OnMoveEnd(to, offset);

            // Chooses the in-hand or on-table kinematic setting depending on whether the
            // destination spawn point is a hand.
            bool isInHand = to.InHand;
            PhysicsController.MoveRigidbody.IsKinematicExtended(isInHand ? PhysicsController.kinematicInHand : PhysicsController.kinematicOnTable);
        }
    }
}
