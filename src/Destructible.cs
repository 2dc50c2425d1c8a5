/*
 * Base component for destructible parts. Impact removes the component, and a trigger contact from
 * a solid, active collider without a Destructible makes every Destructible under the owning
 * IMovable take Impact.
 */
using LanleTix;
using UnityEngine;

public class Destructible : MonoBehaviour
{
    public GameObject GameObject
    {
        get { return gameObject; }
    }
    
    public virtual void Start ()
    {
    }

    public virtual void Impact()
    {
        // Destroys only this component, not its GameObject; Unity carries out the removal at the
        // end of the frame.
        Destroy(this);
    }

    private void OnTriggerEnter(Collider c)
    {
        // avalanche destruction of all child destructibles of the owning movable
        if (c.GetComponent<Destructible>() == null && !c.isTrigger && c.gameObject.activeSelf)
        {
            // When no IMovable is found, the contact has no effect.
            IMovable movable = gameObject.TryGetComponent<IMovable>(true);
            if (movable != null)
            {
                // The list includes this component as well as the destructibles on every child.
                var childDestructibles = movable.gameObject.GetComponentsInChildren<Destructible>();
                foreach (var destructible in childDestructibles)
                {
                    destructible.Impact();
                }
            }
        }
    }
}
