/*
 * Non-generic tab group over plain GenericTabButton, so it can be added as a component.
 */
using UnityEngine;

namespace CS.GUI
{
    public class GenericTabs : GenericTabsBase<GenericTabButton>
    {

    }
}
