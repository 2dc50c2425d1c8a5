using UnityEngine;

public class MagneticCell : MagneticSurface
{
    GameObject myMagneticObject;
    protected override void OnTriggerEnter(Collider other)
    {
        // Only FridgeMagnet objects are handled; the base call attaches them only if they also
        // carry a Magnet, but Register runs either way and replaces any held object.
        if (other.gameObject.GetComponent<FridgeMagnet>() != null)
        {
            base.OnTriggerEnter(other);
            Register(other.gameObject);
        }
    }

    void OnTriggerExit(Collider other)
    {
        // Instance IDs are compared so only the registered object frees the cell.
        if (myMagneticObject != null && other.gameObject.GetInstanceID() == myMagneticObject.GetInstanceID())
        {
            Deregister();
        }
    }

    public void Register(GameObject magneticObject)
    {
        myMagneticObject = magneticObject;
    }

    public void Deregister()
    {
        myMagneticObject = null;
    }
    public bool IsBusy()
    {
        return myMagneticObject != null;
    }


}
