/*
 * Keeps an ordered stack of layers, with index 0 as the bottom and the last entry as the top, and
 * raises events on push and pop. Searches run from top to bottom. Popping refuses to remove the
 * only remaining layer unless the instance was built with allowPopBottomLayer set.
 */
using System.Collections.Generic;
using System.Linq;
using System;

namespace Baking
{
    public class CakeLayers : ICakeLayers
    {
        public int LayersCount => CurrentLayers.Count;
        public CakeLayer TopLayer => CurrentLayers.Count > 0 ? CurrentLayers.Last() : null;
        public CakeLayer BottomLayer => CurrentLayers.Count > 0 ? CurrentLayers[0] : null;
        public IReadOnlyList<CakeLayer> Layers => CurrentLayers;

        private bool AllowPopBottomLayer { get; set; }
        private List<CakeLayer> CurrentLayers { get; set; }

        public event Action<CakeLayer> LayerPushed;
        public event Action<CakeLayer> LayerPopped;

        public CakeLayers()
        {
            AllowPopBottomLayer = false;
            CurrentLayers = new List<CakeLayer>();
        }

        public CakeLayers(bool allowPopBottomLayer)
        {
            AllowPopBottomLayer = allowPopBottomLayer;
            CurrentLayers = new List<CakeLayer>();
        }

        /// <summary>
        /// Only null is rejected, so the same instance can be pushed more than once.
        /// </summary>
        public bool CanPushLayer(CakeLayer cakeLayer)
        {
            return cakeLayer != null;
        }

        public void PushLayer(CakeLayer cakeLayer)
        {
            if (!CanPushLayer(cakeLayer))
            {
                return;
            }

            CurrentLayers.Add(cakeLayer);
            LayerPushed?.Invoke(cakeLayer);
        }

        public bool CanPopLayer()
        {
            // Bottom and top are the same only when exactly one layer remains.
            if(BottomLayer != null && BottomLayer == TopLayer && !AllowPopBottomLayer)
            {
                return false;
            }
            return TopLayer != null;
        }

        public CakeLayer PopLayer()
        {
            if (!CanPopLayer())
            {
                return null;
            }

            if (TopLayer == null)
            {
                return null;
            }

            CakeLayer layerToReturn = TopLayer;
            CurrentLayers.Remove(layerToReturn);

            LayerPopped?.Invoke(layerToReturn);

            return layerToReturn;
        }

        /// <summary>
        /// Returns matches from top to bottom, or an empty list when there are none.
        /// </summary>
        public List<T> FindLayersTopDown<T>() where T : CakeLayer
        {
            List<T> searchedLayers = new List<T>();
            for(int i = CurrentLayers.Count - 1; i >= 0; --i)
            {
                if(CurrentLayers[i] is T searchedLayer)
                {
                    searchedLayers.Add(searchedLayer);
                }
            }

            return searchedLayers;
        }

        public T FindLayerTopDown<T>() where T : CakeLayer
        {
            for (int i = CurrentLayers.Count - 1; i >= 0; --i)
            {
                if (CurrentLayers[i] is T searchedLayer)
                {
                    return searchedLayer;
                }
            }

            // T is a reference type, so this returns null when no layer matches.
            return default(T);
        }

    }
}
