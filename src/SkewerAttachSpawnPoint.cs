/*
 * Attaches any product part registered here to the owning skewer, then performs the normal spawn
 * point registration.
 */
using UnityEngine;

public class SkewerAttachSpawnPoint : SpawnPoint
{
    #region Fields

    [SerializeField]
    private Skewer owner;

    #endregion


    #region Methods

    public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
    {
        if (toRegister is ProductPart productPart)
        {
            // The attach happens before base registration, so the part is already on the skewer
            // when the base logic runs.
            owner.AttachProductPart(productPart, null);
        }

        base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);
    }

    #endregion
}
