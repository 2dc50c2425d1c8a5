/*
 * Raises its hint when a collider on the Player layer enters. It also registers with Hintorial, so
 * all triggers of one type can be switched together through the enabled state of their cached
 * colliders.
 */
using LanleTix;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class HintorialTrigger : MonoBehaviour
{
    public HintorialType type;
    public HintorialArgs args;

    private Collider c;

    #region MonoBehaviour

    private void Awake()
    {
        c = GetComponent<Collider>();
    }

    private void Start()
    {
        Hintorial.Me.Register(type, this);
    }

    private void OnTriggerEnter(Collider c)
    {
        // The parameter hides the cached field, so this tests the entering collider.
        if (c.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            Hintorial.Me.Raise(type, args);
        }
    }

    #endregion

    public bool Enabled
    {
        get
        {
            return c.enabled;
        }
        set
        {
            c.enabled = value;
        }
    }
}
