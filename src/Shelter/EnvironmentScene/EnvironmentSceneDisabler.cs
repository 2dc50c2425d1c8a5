/*
 * Switches an environment's rendering off and on by toggling the enabled flag of mesh renderers
 * and terrains, without deactivating any objects. Awake rebuilds the renderer list from the
 * renderers under this object, while the terrain list comes only from serialized data. Disable and
 * Enable both drop entries that IsNull reports, then set the flag on the rest.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LanleTix;

namespace Shelter.EnvironmentScene
{
    public sealed class EnvironmentSceneDisabler : MonoBehaviour
    {
        public List<MeshRenderer> MeshRenderers => meshRenderers;
        public List<Terrain> Terrains => terrains;

        [SerializeField]
        private List<MeshRenderer> meshRenderers = new List<MeshRenderer>();
        
        [SerializeField]
        private List<Terrain> terrains = new List<Terrain>();

        //MonoBehaviour...
        
        private void Awake()
        {
            FetchAllMeshRenderers();
        }
        
        //Methods...
        
        private void FetchAllMeshRenderers()
        {
            // Only renderers enabled at Awake are kept, so Enable never turns on ones that started
            // hidden. This result replaces whatever was serialized in the list.
            meshRenderers = GetComponentsInChildren<MeshRenderer>()
                .Where(x => x.enabled)
                .ToList();
        }
        
        public void Disable()
        {
            //Disable mesh renderers...
            
            for (int i = MeshRenderers.Count - 1; i >= 0; i--)
            {
                if (MeshRenderers[i].IsNull())
                {
                    MeshRenderers.RemoveAt(i);
                    continue;
                }
                
                MeshRenderers[i].enabled = false;
            }
            
            //Disable terrains...
            
            for (int i = Terrains.Count - 1; i >= 0; i--)
            {
                if (Terrains[i].IsNull())
                {
                    Terrains.RemoveAt(i);
                    continue;
                }
                
                Terrains[i].enabled = false;
            }
        }
        
        public void Enable()
        {
            //Enable mesh renderers...
            
            for (int i = MeshRenderers.Count - 1; i >= 0; i--)
            {
                if (MeshRenderers[i].IsNull())
                {
                    MeshRenderers.RemoveAt(i);
                    continue;
                }
                
                MeshRenderers[i].enabled = true;
            }
            
            //Enable terrains...
            
            for (int i = Terrains.Count - 1; i >= 0; i--)
            {
                if (Terrains[i].IsNull())
                {
                    Terrains.RemoveAt(i);
                    continue;
                }
                
                Terrains[i].enabled = true;
            }
        }
    }
}
