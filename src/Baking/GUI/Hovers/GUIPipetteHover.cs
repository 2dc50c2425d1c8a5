/*
 * Adapts the shared pipette hover for baking by overriding its radiation handling and its
 * separator and name-layout toggles with empty bodies, so these steps do nothing here.
 */
using System.Collections.Generic;

using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Serialization;

using CS.GUI;

using Shelter.GUI.Hovers;


namespace Baking.GUI.Hovers
{
    public class GUIPipetteHover : Shelter.GUI.Hovers.GUIPipetteHover
    {
        protected override void HandleRadiation(Container a)
        {
        }

        protected override void HandleRadiation(Dictionary<int, float> a)
        {
        }

        protected override void TrySetSeparatorActivity(bool desiredValue)
        {
        }

        protected override void TrySetNameLayoutActivity(bool desiredValue)
        {
        }
    }
}
