/*
 * Base tab of the career options, offered only while PlayerStats.Me and Constants.Me are both set.
 */
using UnityEngine;
using WI;

namespace DebugOptions
{
    public class BaseGameDebugView : IDependableDebugDrawer
    {
        public string DebugName => "Base";

        public bool CanDraw => PlayerStats.Me != null && Constants.Me != null;

        public void DrawContent()
        { }
    }
}
