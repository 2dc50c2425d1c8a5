/*
 * A spawn point on tongs that admits only product parts small enough to grip, and closes the
 * tool's jaws once one is registered. The size limit comes from the Fork component's
 * maxSpawnYBounds; without that component any movable passes.
 */
using LanleTix;
public class TongsSpawnPoint : SpawnPoint
{
    private Fork myTool;

    public override void Awake()
    {
        base.Awake();
        // TryGetComponent is given true and may return null. RegisterMovable calls CloseJaws on it
        // only when it is present.
        myTool = gameObject.TryGetComponent<Fork>(true);
    }

    public override void RegisterMovable(IMovable toRegister, bool copy, bool pay, bool playSound = true, bool fromSave = false)
    {
        base.RegisterMovable(toRegister, copy, pay, playSound, fromSave);

        if (myTool != null)
        {
            myTool.CloseJaws();
        }
    }

    protected override bool CheckMove(IMovable movable)
    {
        if (myTool != null)
        {
            ProductPart prod = movable.gameObject.GetComponent<ProductPart>();
            UnityEngine.Quaternion endRot = movable.GetMoveEndRotation(this);

            // While the tool is present, anything that is not a product part is refused.
            if (prod == null)
            {
                return false;
            }

            float productYBounds = prod.GetProductPartYbounds(endRot);
            // The product's height at its final rotation must be zero or below the limit. With a
            // limit of 0.05, heights 0 and 0.03 pass and 0.08 fails.
            if (productYBounds == 0 || productYBounds < myTool.maxSpawnYBounds)
            {
                return true;
            }

            return false;
        }

        return true;
    }
}
