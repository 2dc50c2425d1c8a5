/*
 * Defines two inspector attributes: InspectorName, which holds a display name, and an empty
 * TextureSize marker.
 */
using UnityEngine;

namespace HeightMapMeshDisplacement
{
    public class InspectorNameAttribute : PropertyAttribute
    {
        public readonly string displayName;

        public InspectorNameAttribute(string displayName)
        {
            this.displayName = displayName;
        }
    }
    
    public class TextureSizeAttribute : PropertyAttribute
    {
        
    }
}
