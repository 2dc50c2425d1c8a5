/*
 * Asset listing, for one game state, a list of class type names.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Configuration
{
    [CreateAssetMenu(fileName = "SaveTemplate", menuName = "Configuration/Save Template")]
    public class SaveTemplate : ScriptableObject
    {
        public GameState Type;
        public List<string> classTypeNames = new List<string>();
    }
}
