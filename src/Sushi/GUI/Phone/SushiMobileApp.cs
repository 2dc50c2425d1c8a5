/*
 * A phone app that also exposes, read-only, the badge types set in the inspector.
 */
using Baking.GUI.PhoneUI;
using System.Collections.Generic;
using UnityEngine;
using Sushi.Configuration;

namespace Sushi.GUI.Phone
{
    public class SushiMobileApp : MobileApp
    {
        public IReadOnlyList<BadgeType> BadgeTypes => badgeTypes;

        [SerializeField] List<BadgeType> badgeTypes;
    }
}
