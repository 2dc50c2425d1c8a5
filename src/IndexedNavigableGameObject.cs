/*
 * Holds previous and next links for an indexed item and mirrors them into its Selectable's up and
 * down navigation targets.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class IndexedNavigableGameObject : IndexedGameObject
{
    private IndexedNavigableGameObject _prev;
    private IndexedNavigableGameObject _next;

    public IndexedNavigableGameObject Previous
    {
        get { return _prev; }
        set
        {
            // Links are one-way: setting Previous does not set the other item's Next, so callers
            // must link both sides.
            _prev = value;
            Selectable selectable = GetComponent<Selectable>();
            // Navigation is a struct, so the changed copy must be assigned back for the Selectable
            // to see it.
            Navigation navigation = selectable.navigation;
            navigation.selectOnUp = value != null ? value.GetComponent<Selectable>() : null;
            selectable.navigation = navigation;
        }
    }

    public IndexedNavigableGameObject Next
    {
        get { return _next; }
        set
        {
            _next = value;
            Selectable selectable = GetComponent<Selectable>();
            Navigation navigation = selectable.navigation;
            navigation.selectOnDown = value != null ? value.GetComponent<Selectable>() : null;
            selectable.navigation = navigation;
        }
    }
}
